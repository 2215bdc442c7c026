/*
 * A board target that tracks its state and hides its sprite once a block reaches it, with undo
 * restoring its state through Revert.
 */
using UnityEngine;

public class Target : MonoBehaviour {

    public State state;
    public BoardPosition boardPosition;
    public Colored colored;

    private SpriteRenderer spriteRenderer;

    void Awake() {
        boardPosition = gameObject.GetComponent<BoardPosition>();
        colored = gameObject.GetComponent<Colored>();
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
    }

    public void Revert(State state) {
        // Nothing happens if the state is unchanged. Reverting to any state but Completed shows
        // the sprite again, while reverting to Completed leaves visibility as it is.
        if (this.state != state) {
            this.state = state;

            if (this.state != State.Completed) {
                spriteRenderer.enabled = true;
            }
        }
    }

    public void GotByBlock(Block block) {
        state = State.Completed;

        // hide target
        spriteRenderer.enabled = false;
    }
}
