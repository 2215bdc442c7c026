/*
 * Holds an object's grid coordinate and keeps its transform in step with it. The tile size is 1,
 * so grid and local units match, and the setter also copies y into local z. GetObjectsAtPosition
 * scans every BoardPosition in the scene and returns the objects inside the half-tile square
 * around pos.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardPosition : MonoBehaviour 
{
	private const float tileSize = 1f;
	public Vector2 _position;

	public BoardPosition()
	{
	}

	public Vector2 position
	{
		get 
		{
			return _position / tileSize;
		}
		set 
		{
			this._position = value;
			this.transform.localPosition = new Vector3(_position.x * tileSize, _position.y * tileSize, _position.y);
		}
	}

	public static GameObject[] GetObjectsAtPosition(Vector2 pos)
	{
		List<GameObject> result = new List<GameObject>();
		BoardPosition[] positions = FindObjectsOfType(typeof(BoardPosition)) as BoardPosition[];
		foreach (BoardPosition bPos in positions)
		{
			// The ranges are half-open, [pos-0.5, pos+0.5), so x=1.5 matches pos 2 but not pos 1.
			if (bPos.position.x >= pos.x - 0.5f)
			{
				if (bPos.position.x < pos.x + 0.5f)
				{
					if (bPos.position.y >= pos.y - 0.5f)
					{
						if (bPos.position.y < pos.y + 0.5f)
						{
							result.Add(bPos.gameObject);
						}
					}
				}
			}
		}
		return result.ToArray();
	}

	private void Start ()
	{
	}

	private void Update () 
	{
	}
}
