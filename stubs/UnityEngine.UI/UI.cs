// Stand-in for Unity's UI (UnityEngine.UI) and scene manager (UnityEngine.SceneManagement):
// plain holders of what the scripts set; the host reads them to print the screen and click buttons.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        /// <summary>
        /// Unity's Text component starts at a font size of 14, while this stub starts at 40.
        /// </summary>
        public int fontSize = 40;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

        public Image image { get { return GetComponent<Image>(); } }

        public class ButtonClickedEvent
        {
            readonly List<System.Action> listeners = new List<System.Action>();

            public void AddListener(System.Action call) { listeners.Add(call); }
            public void Invoke() { foreach (System.Action call in listeners.ToArray()) call(); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name;

        public Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        public static event System.Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }

        internal static void Loaded(Scene scene) { sceneLoaded?.Invoke(scene, LoadSceneMode.Single); }
    }
}
