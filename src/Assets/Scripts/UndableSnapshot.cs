/*
 * Records an Undable's state and position so that Revert can hand this record back to it.
 */
using UnityEngine;

public class UndableSnapshot
{
	public Undable undable;
	public State state;
	public Vector2 position;

	public UndableSnapshot(Undable undable, State state, Vector2 position)
	{
		this.undable = undable;
		this.state = state;
		this.position = position;
	}

	public void Revert()
	{
		undable.RevertToSnapshot(this);
	}
}
