/*
 * A coloured block that slides tile by tile in one direction until something stops it. A drag
 * longer than the tolerance, from the mouse or forwarded through OnInputBegin, OnInputDrag and
 * OnInputEnd, becomes a unit direction. MoveToDirection checks the next tile, pushing any
 * unfinished block ahead in the same direction, and sets movingPosition. Update moves the block
 * toward that tile and checks for a matching target when it arrives. LateUpdate then tries the
 * next tile in the same direction; when blocked, it plays the hit sound and animation and goes
 * Idle. Reaching a same-coloured target marks the block Completed, which freezes Update.
 */
using UnityEngine;

public class Block : MonoBehaviour 
{
	public State state = State.Idle;

	public bool inputEnabled = false;
	public bool receiveLocalInput = false;
	public bool dragging = false;

	/// <summary>
	/// World units per axis. Moving the input more than this along either axis counts as a drag.
	/// </summary>
	private float dragTolerance = 0.6f;
	private float speed = 30f;
	/// <summary>
	/// Kept between steps so LateUpdate can keep sliding the same way. CanMoveToPosition also reads
	/// it when pushing another block.
	/// </summary>
	private Vector2 movingDirection = Vector2.zero;
	/// <summary>
	/// The tile being moved toward. It equals boardPosition.position whenever the block is at rest.
	/// </summary>
	private Vector2 movingPosition = Vector2.zero;
	private Vector2 initialMousePosition;

	public BoardPosition boardPosition;

	private Colored colored;
	private Animator animator;
	private GameController gameController;

	private void Awake()
	{
		boardPosition = gameObject.GetComponent<BoardPosition>();
		colored = gameObject.GetComponent<Colored>();
		animator = gameObject.GetComponent<Animator>();
		GameObject gameControllerObject = GameObject.FindWithTag("GameController");
		if (gameControllerObject != null)
		{
			gameController = gameControllerObject.GetComponent<GameController>();
		}
	}

	private void Start ()
	{
		movingPosition = boardPosition.position;
	}

	public void Revert(Vector2 position, State state)
	{
		boardPosition.position = position;
		this.movingPosition = position;
		movingDirection = Vector2.zero;
		// The parameter state hides the field. A saved Moving state becomes Idle because the slide
		// target has just been reset to position. The Reset trigger fires only when the state
		// really changes and the new state is not Completed.
		if (state == State.Moving)
		{
			state = State.Idle;
		}
		if (this.state != state)
		{
			this.state = state;
			if (this.state != State.Completed)
			{
				animator.SetTrigger("Reset");
			}
		}
	}
	
	void Update () 
	{
		if (state == State.Completed)
		{
			return;
		}
		if (!boardPosition.position.Equals(movingPosition))
		{
			state = State.Moving;
			// At 30 units per second and 60 fps, each frame moves 0.5 units, so one tile takes two
			// frames. MoveTowards lands exactly on the target, which lets the Equals check below
			// become true.
			boardPosition.position = Vector2.MoveTowards(boardPosition.position, movingPosition, Time.deltaTime * speed);
			if (boardPosition.position.Equals(movingPosition))
			{
				CheckTarget();
			}
		}
	}

	void LateUpdate()
	{
		// Runs after Update in the same frame. Once a step has landed, this chains the next step
		// in movingDirection, so a block keeps sliding until CanMoveToPosition refuses.
		if (boardPosition.position.Equals(movingPosition) && state == State.Moving) 
		{
			if (!MoveToDirection(movingDirection))
			{
				state = State.Idle;
				Singleton<MyApplication>.Instance.soundController.PlayHitSound();
				animator.SetTrigger ("Hit");
				animator.SetBool ("Active", false);
			}
		}
	}

	public bool IsMoving()
	{
		return state == State.Moving;
	}

	public bool IsReceivingInput()
	{
		return inputEnabled && state == State.Idle;
	}

	private void OnMouseDown()
	{
		if (	receiveLocalInput)
		{
			OnInputBegin(GetMousePosition());
		}
	}

	public void OnInputBegin (Vector2 inputPosition)
	{
		if (inputEnabled)
		{
			dragging = true;
			animator.SetBool ("Active", true);
			animator.SetBool ("Touching", true);
			animator.ResetTrigger ("Hit");
			initialMousePosition = inputPosition;
		}
	}

	private void OnMouseDrag()
	{
		if (receiveLocalInput)
		{
			OnInputDrag(GetMousePosition());
		}
	}
	
	public void OnInputDrag(Vector2 inputPosition)
	{
		if (inputEnabled && dragging)
		{
			// Example: a start at (0,0) and a drag to (0.7,0.2) exceeds 0.6 in x and triggers a
			// move; a drag to (0.5,0.5) does not.
			if (Mathf.Abs(inputPosition.x - initialMousePosition.x) > dragTolerance || Mathf.Abs(inputPosition.y - initialMousePosition.y) > dragTolerance)
			{
				// Cleared before moving so one gesture makes at most one move. OnInputEnd later
				// finds dragging false and does nothing.
				dragging = false;
				Vector2 direction = GetMovingDirectionFromPositions(initialMousePosition, inputPosition);
				if (MoveToDirection(direction))
				{
					Singleton<MyApplication>.Instance.soundController.PlayMoveSound();
					gameController.PlayerDidMoveBlock(this);
				}
				else
				{
					animator.SetBool("Active", false);
				}
				animator.SetBool ("Touching", false);
			}
		}
	}

	private void OnMouseUp()
	{
		if (receiveLocalInput)
		{
			OnInputEnd();
		}
	}
	
	public void OnInputEnd()
	{
		if (inputEnabled && dragging)
		{
			dragging = false;
			animator.SetBool ("Active", false);
			animator.SetBool ("Touching", false);
			animator.ResetTrigger("Hit");
		}
	}

	private Vector2 GetMousePosition()
	{
		return Camera.main.ScreenToWorldPoint(Input.mousePosition);
	}

	/// <summary>
	/// Picks the axis with the larger change. Equal changes go vertical. Examples: a change of
	/// (0.8,-0.3) gives (1,0), and (0.5,-0.5) gives (0,-1).
	/// </summary>
	private Vector2 GetMovingDirectionFromPositions (Vector2 initialPos, Vector2 finalPos)
	{
		Vector2 result = Vector2.zero;
		if (Mathf.Abs(finalPos.x - initialPos.x) > Mathf.Abs(finalPos.y - initialPos.y))
		{
			result.y = 0;
			if ((finalPos.x - initialPos.x) > 0)
			{
				result.x = 1;
			}
			else
			{
				result.x = -1;
			}
		}
		else 
		{
			result.x = 0;
			if ((finalPos.y - initialPos.y) > 0)
			{
				result.y = 1;
			}
			else
			{
				result.y = -1;
			}
		}
		return result;
	}

	public bool MoveToDirection(Vector2 direction)
	{
		State previousState = state;
		// Must be set before CanMoveToPosition, which passes movingDirection on to any block being
		// pushed.
		movingDirection = direction;
		
		Vector2 newPosition = boardPosition.position + direction;
		if (CanMoveToPosition(newPosition))
		{
			movingPosition = newPosition;
			state = State.Moving;
			if (previousState == State.Idle)
			{
				DidStartMove(direction);
			}
			// Tints the floor under the tile the block is leaving, because boardPosition still
			// holds the old tile.
			var objects = BoardPosition.GetObjectsAtPosition(boardPosition.position);
			foreach (GameObject objectAtPos in objects) 
			{
				var boardFloor = objectAtPos.GetComponent<BoardFloor>();
				if (boardFloor != null) 
				{
					boardFloor.AnimateToColor (colored.MyColor ());
					break;
				}
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	public void DidStartMove(Vector2 direction)
	{
		animator.SetBool ("Active", true);
	}

	/// <summary>
	/// Checks the objects on the tile in the order found. A wall refuses at once. An unfinished
	/// other block is pushed the same way, and its result decides. An unfinished target admits only
	/// a matching colour. Floor allows the move but keeps scanning, so a wall, block or target
	/// found later still overrides it. Completed blocks and targets fall through, so their tile
	/// counts as floor. A tile with nothing on it gives false.
	/// </summary>
	private bool CanMoveToPosition(Vector2 position)
	{
		bool result = false;
		var objects = BoardPosition.GetObjectsAtPosition(position);
		foreach (GameObject objectAtPos in objects) 
		{
			Wall wall = objectAtPos.GetComponent<Wall>();
			if (wall != null)
			{
				result = false;
				break;
			}
			
			Block block = objectAtPos.GetComponent<Block>();
			if (block != null && block != this && block.state != State.Completed)
			{
				State prevState = block.state;
				result = block.MoveToDirection(movingDirection);
				// The hit sound plays only when the pushed block was set moving from rest, not
				// when it was already sliding.
				if (result && prevState == State.Idle)
				{
					Singleton<MyApplication>.Instance.soundController.PlayHitSound();
				}
				break;
			}

			Target target = objectAtPos.GetComponent<Target>();
			if (target != null && target.state != State.Completed)
			{
				Colored colored = target.GetComponent<Colored>();
				if (colored != null)
				{
					if (colored.colorNumber.Equals(this.colored.colorNumber))
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
				break;
			}

			BoardFloor boardFloor = objectAtPos.GetComponent<BoardFloor>();
			if (boardFloor != null)
			{
				result = true;
			}
		}
		
		return result;
	}

	private void CheckTarget()
	{
		Target[] targets = FindObjectsOfType(typeof(Target)) as Target[];
		foreach (Target target in targets)
		{
			bool isInPosition = boardPosition.position.Equals(target.boardPosition.position);
            if (isInPosition)
            {
				if (target.colored.colorNumber.Equals(colored.colorNumber)) 
				{
					GetTarget(target);
				}
				// The search stops at the first target on this tile even when its colour does not
				// match.
				break;
            }
		}
	}

	private void GetTarget(Target target)
	{
		target.GotByBlock(this);
		state = State.Completed;
		Singleton<MyApplication>.Instance.soundController.PlayTargetSound();
		animator.SetBool("Active", false);
		animator.SetTrigger("Complete");

		//anima casas ao redor
		for (int i = -1; i <= 1; i++) 
		{
			for (int j = -1; j <= 1; j++) 
			{
				// Covers the 3 by 3 square centred on the block, its own tile included. Only the
				// first floor found on each tile is tinted.
				var objects = BoardPosition.GetObjectsAtPosition(new Vector2(boardPosition.position.x + i,boardPosition.position.y + j));
				foreach (GameObject objectAtPos in objects) 
				{
					var boardFloor = objectAtPos.GetComponent<BoardFloor>();
					if (boardFloor != null) 
					{
						boardFloor.AnimateToColor (colored.MyColor ());
						break;
					}
				}
			} 					
		}
	}
}
