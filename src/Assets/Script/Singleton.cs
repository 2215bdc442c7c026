using UnityEngine;

/// <summary>
/// Be aware this will not prevent a non singleton constructor
///   such as `T myT = new T();`
/// To prevent that, add `protected T () {}` to your singleton class.
/// 
/// As a note, this is made as MonoBehaviour because we need Coroutines.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour  {
    private static T _instance;

    private static object _lock = new object();
    private static bool applicationIsQuitting = false;

    /// <summary>
    /// If you want the singleton to use a prefab, add this prefab name
    /// </summary>
    public const string prefabName = "MyApplication";

    /// <summary>
    /// Returns null once any instance has been destroyed. If more than one instance exists, it logs
    /// an error and returns the first one found without creating another.
    /// </summary>
    public static T Instance {
        get {
            if (applicationIsQuitting) {
                return null;
            }

            lock(_lock) {
                if (_instance == null) {
                    _instance = (T)FindObjectOfType (typeof(T));

                    if (FindObjectsOfType (typeof(T)).Length > 1) {
                        Debug.LogError ("[Singleton] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null) {
                        GameObject prefab = null;
                        GameObject singleton = null;

                        // When the prefab cannot be loaded, a bare GameObject with T added is used
                        // instead.
                        if (prefabName != "") {
                            prefab = Resources.Load<GameObject>(prefabName);
                        }

                        if(prefab != null) {
                            singleton = (GameObject) Instantiate(prefab);
                            _instance = singleton.GetComponent<T>();
                        } else {
                            singleton = new GameObject();
                            _instance = singleton.AddComponent<T> ();
                        }

                        singleton.name = "(singleton) " + typeof(T).ToString ();

                        // Survives scene loads, so the created instance is found again instead of
                        // being recreated.
                        DontDestroyOnLoad (singleton);
                    } else {
                    }
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Any singleton being destroyed sets the static flag for that T. Instance stays null from then
    /// on, even after a reload.
    /// </summary>
    public void OnDestroy () {
        applicationIsQuitting = true;
    }
}
