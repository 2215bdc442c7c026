/*
 * Wraps a level number and derives from it a group of twelve, the position inside that group and a
 * tint color per group. LevelFromString returns null instead of throwing when the text does not
 * parse.
 */
#region

using UnityEngine;

#endregion

public class Level {
    public int level;

    public Level(int aLevel) {
        level = aLevel;
    }

    public static Level LevelFromString(string levelString) {
        try {
            var intValue = int.Parse(levelString);
            return new Level(intValue);
        } catch (System.Exception e) {
            // Any parse failure, including null or non-numeric text, is logged here and gives null
            // to the caller.
            Debug.Log(e);
            return null;
        }
    }

    /// <summary>
    /// There are twelve levels on each group.
    /// </summary>
    public int GetGroup() {
        // Division rounded up: level 12 gives 1, level 13 gives 1 plus 1 = 2, and level 100 gives
        // 8 with remainder 4, so group 9.
        int group = level / 12;
        if (level % 12 != 0) {
            group++;
        }
        return group;
    }

    /// <summary>
    /// There are twelve levels on each group.
    /// </summary>
    public int GetNumberInGroup() {
        // A remainder of 0 maps to 12, so level 24 is number 12 and level 25 is number 1.
        int number = level % 12;
        if (number == 0) {
            number = 12;
        }
        return number;
    }

    /// <summary>
    /// There are 4 color groups.
    /// </summary>
    public Color GetColorForGroup() {
        Color color;

        // Groups 5 to 8 reuse the colors of groups 1 to 4. Any other group falls to white, such as
        // group 9 for levels 97 to 100 or group 0 for level 0.
        switch (GetGroup()) {
        case 1:
            color = Colored.Color1();
            break;
        case 2:
            color = Colored.Color2();
            break;
        case 3:
            color = Colored.Color3();
            break;
        case 4:
            color = Colored.Color4();
            break;
        case 5:
            color = Colored.Color1();
            break;
        case 6:
            color = Colored.Color2();
            break;
        case 7:
            color = Colored.Color3();
            break;
        case 8:
            color = Colored.Color4();
            break;
        default:
            color = Color.white;
            break;
        }

        return color;
    }
}
