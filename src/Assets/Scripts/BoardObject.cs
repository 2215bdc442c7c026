/// <summary>
/// Holds one parsed cell: its kind, its colour number and whether a player may move it.
/// </summary>
public class BoardObject
{
	public enum ObjectType
	{
		Wall,
		Block,
		Target
	}
	
	public ObjectType type;
	public int color;
	public bool inputEnabled;

	public BoardObject(ObjectType aType, int aColor, bool inputEnabled = false)
	{
		type = aType;
		color = aColor;
		this.inputEnabled = inputEnabled;
	}
}
