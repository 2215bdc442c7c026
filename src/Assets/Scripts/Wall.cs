/*
 * Component the board adds to non-hint wall prefabs; middleWall defaults to false.
 */
using UnityEngine;

public class Wall : MonoBehaviour 
{
	public bool middleWall = false;
}
