/*
 * Captures and restores the undo state of a board piece that may be a block, a target or both. A
 * snapshot holds the piece, its state and its board position. Reverting hands the position and
 * state back to the block, and the state to the target.
 */
using UnityEngine;

public class Undable : MonoBehaviour {

    private BoardPosition boardPosition;

    public Block block;
    public Target target;
    public Colored colored;

    void Awake() {
        boardPosition = gameObject.GetComponent<BoardPosition>();
        block = gameObject.GetComponent<Block>();
        target = gameObject.GetComponent<Target>();
        colored = gameObject.GetComponent<Colored>();
    }

    public UndableSnapshot TakeSnapshot() {
        // A piece with neither component is recorded as Idle, and if both exist the target's state
        // wins.
        State state = State.Idle;
        if (block != null) {
            state = block.state;
        }

        if (target != null) {
            state = target.state;
        }

        return new UndableSnapshot (this, state, boardPosition.position);
    }

    public void RevertToSnapshot(UndableSnapshot snapshot) {
        if (block != null) {
            block.Revert (snapshot.position, snapshot.state);
        }
        if(target != null) {
            target.Revert (snapshot.state);
        }
    }
}
