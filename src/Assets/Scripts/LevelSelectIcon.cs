/*
 * Styles one level icon in the select grid. Start applies the block texture, tints and draw depth
 * from the icon's level number and its locked and completed state; dummy icons get only a very low
 * depth. On its first frame, tracked by configuredOnFirstFrame, Update hides unlocked icons. It
 * also switches off the pulse effect for completed or locked levels and shifts icons 97 to 100 to
 * new positions.
 */
#region

using MadLevelManager;
using UnityEngine;

#endregion

public class LevelSelectIcon : MonoBehaviour {
    public MadText levelNumber;
    public MadSprite block;
    public MadSprite effect;
    public MadAnimColor effectColorAnim;
    public Texture2D noShadowTexture; // this is to solve the problem when the spries are overpaying one another.

    MadLevelIcon madLevelIcon;
    bool configuredOnFirstFrame;

    #region Setup

    void Awake() {
        madLevelIcon = gameObject.GetComponent<MadLevelIcon>();
    }

    void Start() {
        ConfigureMadLevelIcon();
    }

    void Update() {
        if (!configuredOnFirstFrame) {
            ConfigureMadLevelIconOnFirstFrame();
            configuredOnFirstFrame = true;
        }
    }

    void ConfigureMadLevelIcon() {
        // Dummies
        if (madLevelIcon.level.arguments == "dummy") {
            // set the icon on guiDepth to exclude this blocks
            madLevelIcon.guiDepth = -10000;
        }

        // Reals
        else {
            // Every non-dummy icon's arguments are expected to parse to a level number, because
            // the result is used without a null check.
            var level = Level.LevelFromString(madLevelIcon.level.arguments);

            // Positions 10 to 12 of each group use the shadowless texture, e.g. levels 22, 23 and
            // 24.
            if (level.GetNumberInGroup() >= 10) {
                block.texture = noShadowTexture;
            }

            if (!madLevelIcon.locked) {
                // THIS UNLOCKED
                levelNumber.tint = Color.white;
                // Unlocked numbers move 20 units up from wherever they currently sit.
                levelNumber.transform.localPosition = levelNumber.transform.localPosition + new Vector3(0, 20, 0);

                // first four groups
                if (level.GetGroup() <= 4) {
                    // Groups 1 to 4 cover levels 1 to 48. Later groups get a dark gray block with
                    // a colored number, and levels 97 to 100 fall in group 9, whose color is
                    // white.
                    block.tint = level.GetColorForGroup();
                }
                // last four groups
                else {
                    block.tint = new Color(70 / 255.0f, 70 / 255.0f, 70 / 255.0f);
                    levelNumber.tint = level.GetColorForGroup();
                }

                // effect on incompleted levels
                if (!madLevelIcon.completed) {
                    // Incomplete levels pulse: the effect starts at the block color and animates
                    // toward that color at alpha 0.
                    effect.tint = block.tint;
                    effectColorAnim.colorToValue = new Color(block.tint.r, block.tint.g, block.tint.b, 0);
                } else {
                    effect.tint = Color.clear;
                }
            } else {
                // THIS LOCKED
                var color = level.GetColorForGroup();

                // first four groups
                if (level.GetGroup() <= 4) {
                    // Locked numbers are darkened to 80% of the group color in groups 1 to 4, and
                    // to 50% in later groups, both at half opacity.
                    levelNumber.tint = new Color(color.r * 0.8f, color.g * 0.8f, color.b * 0.8f, 0.5f);
                }
                // last four groups
                else {
                    levelNumber.tint = new Color(color.r * 0.5f, color.g * 0.5f, color.b * 0.5f, 0.5f);
                }

            }


            // set depth to be used in order
            madLevelIcon.guiDepth += level.level;
            // Adding the level number to the depth of both icon and effect makes later levels draw
            // at higher depth than earlier ones.
            effect.guiDepth += level.level;
        }
    }

    void ConfigureMadLevelIconOnFirstFrame() {
        // Unlocked icons are made invisible here.
        if (!madLevelIcon.locked) {
            madLevelIcon.visible = false;
        }
        if (madLevelIcon.completed || madLevelIcon.locked) {
            effect.gameObject.SetActive(false);
        }
        // last levels (specific fix because this levels are frames, not squares)
        if (madLevelIcon.level.arguments == "97") {
            // Levels 97 and 98 shift right by half a width. Level 99 moves left by one and a half
            // widths and down one height, and level 100 moves right by one and a half widths. Each
            // shift is relative to the current position and runs once.
            madLevelIcon.transform.localPosition = new Vector3(madLevelIcon.transform.localPosition.x + madLevelIcon.GetBounds().width / 2, madLevelIcon.transform.localPosition.y, madLevelIcon.transform.localPosition.z);
        } else if (madLevelIcon.level.arguments == "98") {
            madLevelIcon.transform.localPosition = new Vector3(madLevelIcon.transform.localPosition.x + madLevelIcon.GetBounds().width / 2, madLevelIcon.transform.localPosition.y, madLevelIcon.transform.localPosition.z);
        } else if (madLevelIcon.level.arguments == "99") {
            madLevelIcon.transform.localPosition = new Vector3(madLevelIcon.transform.localPosition.x - madLevelIcon.GetBounds().width * 3 / 2, madLevelIcon.transform.localPosition.y - madLevelIcon.GetBounds().height, madLevelIcon.transform.localPosition.z);
        } else if (madLevelIcon.level.arguments == "100") {
            madLevelIcon.transform.localPosition = new Vector3(madLevelIcon.transform.localPosition.x + madLevelIcon.GetBounds().width * 3 / 2, madLevelIcon.transform.localPosition.y, madLevelIcon.transform.localPosition.z);
        }
    }

    #endregion
}
