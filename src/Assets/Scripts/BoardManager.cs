/*
 * Builds the scene for a level. It loads the level text from Resources, parses it into a Board,
 * then puts a floor on every cell and a wall, block or target prefab on each board object. Each
 * prefab goes under its layer with its grid position and colour set. A ring of border walls is
 * then placed one cell outside the grid, and the anchor is shifted so the grid is centred. Undo
 * and Complete only fire animator triggers, and Complete also plays a sound.
 */
using UnityEngine;

public class BoardManager : MonoBehaviour 
{
	public GameObject floorPrefab;
	public GameObject blockPrefab;
	public GameObject targetPrefab;
	public GameObject wallPrefab;

	public Transform anchor;
	public Transform floorsLayer;
	public Transform blocksLayer;
	public Transform targetsLayer;
	public Transform wallsLayer;

	public Board board;
	private Animator animator;

	public bool hintBoard = false;

	void Awake ()
	{
		animator = gameObject.GetComponent<Animator>();
	}

	public void SetupBoardForLevel (Level level)
	{
		board = GetBoardForLevel(level);
		for (int y = 0; y < board.height; y++)
		{
			for (int x = 0; x < board.width; x++)
			{
				// Piso
				if (floorPrefab)
				{
					GameObject floor = Instantiate(floorPrefab) as GameObject;
					floor.transform.SetParent(floorsLayer);
					BoardPosition positionComponent = floor.GetComponent<BoardPosition>();
					if (positionComponent != null)
					{
						positionComponent.position = new Vector2(x, y);
					}
				}
				// Objeto
				BoardObject obj = board.GetObjectForPosition(x, y);
				if (obj != null)
				{
					GameObject objGameObject = null;
					switch (obj.type)
					{
					case BoardObject.ObjectType.Wall :
						if (wallPrefab)
						{
							objGameObject = Instantiate(wallPrefab) as GameObject;
							objGameObject.transform.SetParent(wallsLayer);
						}
						break;
					case BoardObject.ObjectType.Block :
						if (blockPrefab)
						{
							objGameObject = Instantiate(blockPrefab) as GameObject;
							objGameObject.transform.SetParent(blocksLayer);
						}
						break;
					case BoardObject.ObjectType.Target :
						if (targetPrefab)
						{
							objGameObject = Instantiate(targetPrefab) as GameObject;
							objGameObject.transform.SetParent(targetsLayer);
						}
						break;
					}
					if (objGameObject)
					{	
						BoardPosition positionComponent = objGameObject.GetComponent<BoardPosition>();
						if (positionComponent != null)
						{
							positionComponent.position = new Vector2(x, y);
						}
						Colored coloredComponent = objGameObject.GetComponent<Colored>();
						if (coloredComponent != null)
						{
							coloredComponent.colorNumber = obj.color;
						}
						// Hint boards never enable input, even for blocks the level marks as
						// movable.
						if (obj.inputEnabled && !hintBoard)
						{
							Block block = objGameObject.GetComponent<Block>();
							if (block != null)
							{
								block.inputEnabled = true;
							}
						}
					}
				}
			}
		}

		// The ring runs from -1 to width and from -1 to height. For a 3 by 2 board, that is 5 by 4
		// = 20 cells minus 6 inner ones, so 14 walls.
		for (var x = -1; x <= board.width; x++) 
		{
			for (var y = -1; y <= board.height; y++) 
			{
				if (x == -1 || x == board.width || y == -1 || y == board.height)
				{
					GameObject wallObjGameObject = Instantiate(wallPrefab) as GameObject;
					wallObjGameObject.transform.SetParent(wallsLayer);
					BoardPosition positionComponent = wallObjGameObject.GetComponent<BoardPosition>();
					if (positionComponent != null)
					{
						positionComponent.position = new Vector2(x, y);
						// This is false only for the top row between the corners. Every other
						// border wall, the corners included, gets middleWall.
						if (x == -1 || x == board.width || y != board.height)
						{
							Wall wall = wallObjGameObject.GetComponent<Wall>();
							if (wall != null)
							{
								wall.middleWall = true;
							}
						}
					}
				}
			}
		}
		
		// Centres the grid. For example, a width of 5 gives an x offset of -2, so columns 0 to 4
		// sit at -2 to 2.
		anchor.transform.localPosition = new Vector2((board.width-1)/-2f, (board.height-1)/-2f);
	}

	public Board GetBoardForLevel(Level level)
	{
		string devPrefix = "level_";
		string resourcesPath = "Levels/";
		string filename = string.Empty;
		if (hintBoard)
		{
			devPrefix = "hint_";
			resourcesPath = "Hints/";
		}

		if (level.level > 0)
		{
			// Level 7 loads "Levels/level_0007", or "Hints/hint_0007" on a hint board. A level of
			// 0 or less loads the "test" file.
			filename = devPrefix + level.level.ToString("0000");
		}
		else
		{
			filename = devPrefix + "test";
		}
		TextAsset tA = (TextAsset)Resources.Load(resourcesPath + filename, typeof(TextAsset));
		return new Board(tA.text);
	}

	public void Undo()
	{
		animator.SetTrigger("Undo");
	}

	public void Complete()
	{
		animator.SetTrigger("Complete");
		Singleton<MyApplication>.Instance.soundController.PlayBoardExitSound();
	}
}
