/// <summary>
/// The three states, Idle, Moving and Completed, that each undo snapshot records.
/// </summary>
public enum State
{
	Idle,
	Moving,
	Completed
}
