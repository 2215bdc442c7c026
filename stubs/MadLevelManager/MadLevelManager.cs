// Stand-in for the Mad Level Manager plug-in: a small working level manager. The level list
// (name, type, scene, arguments, in play order) is the game's data file
// Assets/Resources/MadLevelConfiguration.txt; the profile (completed and locked levels) is kept
// in PlayerPrefs; the grid layout builds one icon per level from its icon template, 12 a page.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MadLevelManager
{
    public static class MadLevel
    {
        public enum Type { Other, Level }

        public static string currentLevelName;
        public static string arguments;
        public static string lastPlayedLevelName;

        public static void LoadLevelByName(string levelName)
        {
            MadLevelConfiguration.Level level = MadLevelConfiguration.GetActive().FindLevelByName(levelName);
            if (level == null)
            {
                Debug.LogError("Level '" + levelName + "' not found in the level configuration");
                return;
            }
            lastPlayedLevelName = currentLevelName;
            currentLevelName = level.name;
            arguments = level.arguments;
            SceneManager.LoadScene(level.sceneName);
        }

        public static void LoadNext(Type type)
        {
            List<MadLevelConfiguration.Level> levels = MadLevelConfiguration.GetActive().levels;
            int current = levels.FindIndex(l => l.name == currentLevelName);
            MadLevelConfiguration.Level next = levels.Find(l => levels.IndexOf(l) > current && l.type == type);
            if (next == null) Debug.LogError("No level of type " + type + " after " + currentLevelName);
            else LoadLevelByName(next.name);
        }

        public static void ReloadCurrent() { LoadLevelByName(currentLevelName); }

        public static string FindLastCompletedLevelName()
        {
            List<MadLevelConfiguration.Level> levels = MadLevelConfiguration.GetActive().levels;
            MadLevelConfiguration.Level last = levels.FindLast(l => MadLevelProfile.IsCompleted(l.name));
            return last != null ? last.name : null;
        }
    }

    public class MadLevelConfiguration
    {
        public class Level
        {
            public string name;
            public MadLevel.Type type;
            public string sceneName;
            public string arguments;
        }

        static MadLevelConfiguration active;
        public readonly List<Level> levels = new List<Level>();

        // One line a level: name;type;scene;arguments
        public static MadLevelConfiguration GetActive()
        {
            if (active == null)
            {
                active = new MadLevelConfiguration();
                TextAsset list = Resources.Load<TextAsset>("MadLevelConfiguration");
                foreach (string line in list.text.Split('\n'))
                {
                    string[] parts = line.Trim().Split(';');
                    if (parts.Length < 4) continue;
                    active.levels.Add(new Level
                    {
                        name = parts[0], type = (MadLevel.Type)System.Enum.Parse(typeof(MadLevel.Type), parts[1]),
                        sceneName = parts[2], arguments = parts[3]
                    });
                }
            }
            return active;
        }

        public Level FindLevelByName(string levelName) { return levels.Find(l => l.name == levelName); }
    }

    public static class MadLevelProfile
    {
        const string completedKey = "MadLevelProfile completed ";
        const string lockedKey = "MadLevelProfile locked ";

        public static bool IsCompleted(string levelName) { return PlayerPrefs.GetInt(completedKey + levelName, 0) == 1; }
        public static void SetCompleted(string levelName, bool completed) { PlayerPrefs.SetInt(completedKey + levelName, completed ? 1 : 0); }
        public static void SetLocked(string levelName, bool locked) { PlayerPrefs.SetInt(lockedKey + levelName, locked ? 1 : 0); }

        // Open when it is the first level, when the one before it is completed, or when SetLocked said so.
        public static bool IsLocked(string levelName)
        {
            if (PlayerPrefs.HasKey(lockedKey + levelName)) return PlayerPrefs.GetInt(lockedKey + levelName) == 1;
            List<MadLevelConfiguration.Level> levels = MadLevelConfiguration.GetActive().levels.FindAll(l => l.type == MadLevel.Type.Level);
            int index = levels.FindIndex(l => l.name == levelName);
            return index > 0 && !IsCompleted(levels[index - 1].name);
        }

        public static void Reset()
        {
            foreach (MadLevelConfiguration.Level level in MadLevelConfiguration.GetActive().levels)
            {
                PlayerPrefs.DeleteKey(completedKey + level.name);
                PlayerPrefs.DeleteKey(lockedKey + level.name);
            }
        }
    }

    public class MadiTween
    {
        public enum EaseType { easeOutElastic }
    }

    public class MadSprite : MonoBehaviour
    {
        public delegate void Action(MadSprite sprite);

        public Color tint = Color.white;
        public Texture2D texture;
        public int guiDepth;
        public bool visible = true;
        public Action onMouseEnter, onMouseExit, onMouseDown, onTap;

        /// <summary>
        /// Empty in this stub, so nothing animates, unlike the plug-in, where this tweens the
        /// sprite's scale to the target over the given time.
        /// </summary>
        public void AnimScaleTo(Vector3 scale, float time, MadiTween.EaseType easing) { }
    }

    public class MadText : MadSprite { }

    public class MadAnimColor : MonoBehaviour
    {
        public Color colorToValue;
    }

    public class MadLevelIcon : MadSprite
    {
        public MadLevelConfiguration.Level level;
        const float size = 150;

        public bool locked { get { return MadLevelProfile.IsLocked(level.name); } }
        public bool completed { get { return MadLevelProfile.IsCompleted(level.name); } }

        /// <summary>
        /// A fixed 150 by 150 square in this stub, unlike the plug-in, which measures the sprite.
        /// </summary>
        public Rect GetBounds() { return new Rect(0, 0, size, size); }
        public void LoadLevel() { MadLevel.LoadLevelByName(level.name); }
    }

    public class MadLevelGridLayout : MonoBehaviour
    {
        public MadLevelIcon iconTemplate;
        const int perPage = 12;

        readonly List<MadLevelIcon> icons = new List<MadLevelIcon>();
        int page = 1;

        void Awake()
        {
            foreach (MadLevelConfiguration.Level level in MadLevelConfiguration.GetActive().levels)
            {
                if (level.type != MadLevel.Type.Level) continue;
                MadLevelIcon icon = Instantiate(iconTemplate);
                icon.level = level;
                icon.name = level.name;
                icon.transform.SetParent(transform);
                int index = icons.Count % perPage;
                float size = icon.GetBounds().width;
                icon.transform.localPosition = new Vector3(icons.Count / perPage * Screen.width + index % 3 * size, -(index / 3) * size, 0);
                icons.Add(icon);
            }
        }

        public int GetCurrentPageNumber() { return page; }

        public MadLevelIcon GetLastUnlockedIcon() { return icons.FindLast(i => !i.locked); }

        public void LookAtIcon(MadLevelIcon icon, bool animate)
        {
            // Only records the page in this stub; animate is ignored and nothing scrolls, while
            // the plug-in moves the layout to show the icon.
            if (icon != null) page = icons.IndexOf(icon) / perPage + 1;
        }

        public void LookAtIconAnimate(MadLevelIcon icon) { LookAtIcon(icon, true); }
    }
}
