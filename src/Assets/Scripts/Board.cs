/*
 * Turns level text into typed board objects keyed by grid coordinate. Lines are split on newline
 * and reversed, so the last text line becomes row 0. Each comma-separated cell starting with w, o
 * or x becomes a wall, block or target, and the single digit after o or x is its colour. Width and
 * height grow to the largest column count and row index seen on non-empty lines.
 */
using UnityEngine;
using System.Collections.Generic;

public class Board
{
	public int width = 0;
	public int height = 0;
	public List<BoardObject> walls;
	public List<BoardObject> blocks;
	public List<BoardObject> targets;
	public Dictionary<Vector2, BoardObject> objects;

	public Board(string content)
	{
		walls = new List<BoardObject>();
		blocks = new List<BoardObject>();
		targets = new List<BoardObject>();
		objects = new Dictionary<Vector2, BoardObject>();
		ParseContent(content);
	}

	private void ParseContent(string content)
	{
		List <string>lines = new List<string>(content.Split("\n"[0]));
		// Example: for a two-line text, the second line becomes y=0 and the first becomes y=1, so
		// y grows upward.
		lines.Reverse();
		for (int y = 0; y < lines.Count; y++)
		{
			if (lines[y].Length > 0)
			{
				List <string>elements = new List<string>(lines[y].Split(","[0]));
				for (int x = 0; x < elements.Count; x++)
				{
					string element = elements[x];
					element = element.Trim();
					if (element != null)
					{
						BoardObject objectForPosition = null;
						if (element.StartsWith("w"))
						{
							// então é parede
							objectForPosition = new BoardObject(BoardObject.ObjectType.Wall, 0);
							walls.Add(objectForPosition);
						}
						else if (element.StartsWith("o"))
						{
							// então é bloco
							string colorLiteral = element.Substring(1,1);
							// Only one digit is read, so "o9" is the only block that is not
							// player-movable; colours 0 to 8 are movable.
							objectForPosition = new BoardObject(BoardObject.ObjectType.Block, int.Parse(colorLiteral), int.Parse(colorLiteral) < 9);
							blocks.Add(objectForPosition);
						}
						else if (element.StartsWith("x"))
						{
							// então é target
							string colorLiteral = element.Substring(1,1);
							objectForPosition = new BoardObject(BoardObject.ObjectType.Target, int.Parse(colorLiteral));
							targets.Add(objectForPosition);
						}
						if (objectForPosition != null)
						{
							objects.Add(new Vector2(x, y), objectForPosition);
						}
					}
					// Empty cells still count toward width. For example, "w,,o1" gives a width of
					// 3.
					if ((x + 1) > width)
					{
						width = x + 1;
					}
				}
				if ((y + 1) > height)
				{
					height = y + 1;
				}
			}
		}
	}

	/// <summary>
	/// Returns null for an empty cell or one outside the parsed grid.
	/// </summary>
	public BoardObject GetObjectForPosition(int x, int y)
	{
		Vector2 key = new Vector2(x, y);
		if (objects.ContainsKey(key))
		{
			return objects[key];
		}
		return null;
	}
}
