/*
 * Turns the first touch, or a held left mouse button when there is no touch, into drag input for
 * one Block at a time. On the first frame of contact, the nearest input-enabled block within 1.5
 * world units is picked and given OnInputBegin. Later frames send OnInputDrag to that block, and
 * the first frame without contact ends it. Blocks are gathered in Start and again on each Refresh,
 * so blocks created later need a Refresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputController : MonoBehaviour
{
    bool touching;

    List<Block> blocks = new List<Block>();

    Block activeBlock;

    /// <summary>
    /// World-unit radius around a block's position within which a press can grab it.
    /// </summary>
    float minimumDistance = 1.5f;

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        blocks = new List<Block>();
        foreach (Block block in UnityEngine.Object.FindObjectsOfType(typeof(Block)) as Block[])
        {
            if (block.inputEnabled)
            {
                blocks.Add(block);
            }
        }
    }

    void Update()
    {
        bool touchDetected = false;

        // Check for touch input
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            touchDetected = true;
            touching = true;
            // An ended or cancelled touch still counts as contact this frame; release is handled
            // on the next frame with no touch.
            if (touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
            {
                Vector2 inputPosition = Camera.main.ScreenToWorldPoint(touch.position);
                OnTouch(inputPosition);
            }
        }

        // If no touch input, check for MouseButton
        if (!touchDetected && Input.GetMouseButton(0))
        {
            touchDetected = true;
            touching = true;

            Vector2 inputPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            OnTouch(inputPosition);
        }

        // Check for input ended
        if (!touchDetected)
        {
            if (touching)
            {
                touching = false;
                OnTouchUp();
            }
        }
    }

    void OnTouch(Vector2 inputPosition)
    {
        if (activeBlock != null)
        {
            activeBlock.OnInputDrag(inputPosition);
        }
        else
        {
            Block nearestBlock = null;
            float nearestBlockDistance = 999f;
            foreach (Block block in blocks)
            {
                // If any block is still moving, no block is picked this frame, even one already
                // found nearer.
                if(block.IsMoving())
                {
                    nearestBlock = null;
                    break;
                }

                if (block.IsReceivingInput() && !block.IsMoving())
                {
                    float distance = Vector2.Distance(inputPosition, block.transform.position);
                    if (distance < minimumDistance)
                    {
                        // Keeps the closest candidate: blocks at 0.4 and 1.2 units pick the first,
                        // and one at 1.6 is never a candidate.
                        if(nearestBlock == null || distance < nearestBlockDistance)
                        {
                            nearestBlock = block;
                            nearestBlockDistance = distance;
                        }
                    }
                }
            }

            if (nearestBlock != null)
            {
                nearestBlock.OnInputBegin(inputPosition);
                activeBlock = nearestBlock;
            }
        }
    }

    void OnTouchUp()
    {
        if (activeBlock != null)
        {
            // The block gets OnInputEnd only if it still accepts input, but it is released either
            // way.
            if (activeBlock.IsReceivingInput())
            {
                activeBlock.OnInputEnd();
            }
            activeBlock = null;
        }
    }
}
