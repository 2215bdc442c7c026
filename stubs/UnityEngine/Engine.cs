// Stand-in for the Unity player loop: runs frames, sends lifecycle messages, clones prefabs,
// loads scenes at the end of a frame. The host (host/) drives it; these are its switches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static TextWriter Out = Console.Out;
        internal static bool building;
        public static bool quit;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static readonly List<Object> doomed = new List<Object>();
        static List<Action> later = new List<Action>();
        internal static string pendingScene;
        static int frameCount;
        static int cloning;

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void RegisterPrefab(string name, Func<GameObject> build)
        {
            building = true;
            prefabs[name] = Prefab(build());
            building = false;
        }

        // Takes a GameObject built in the scene out of it: it is only a template for Instantiate.
        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            objects.Remove(go);
            foreach (Transform child in go.transform) Prefab(child.gameObject);
            return go;
        }

        public static bool Busy
        {
            get { return coroutines.Count > 0 || later.Count > 0 || pendingScene != null; }
        }

        internal static void Later(Action action) { later.Add(action); }

        public static void Frame()
        {
            frameCount++;
            List<Action> now = later;
            later = new List<Action>();
            foreach (Action action in now) Guard(action);

            List<Behaviour> live = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour b && Live(b)) live.Add(b);
            foreach (Behaviour b in live)
                if (Live(b) && !b.started) { b.started = true; Send(b, "Start"); }
            foreach (Behaviour b in live) if (Live(b)) Send(b, "Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) coroutines.Remove(co);
                else if (co.steppedFrame < frameCount && Time.time >= co.resumeAt) Step(co);
            }
            foreach (Behaviour b in live) if (Live(b)) Send(b, "LateUpdate");
            // OnGUI is sent once a frame here, whereas Unity calls it once per GUI event, usually
            // several times a frame.
            foreach (Behaviour b in live) if (Live(b)) Send(b, "OnGUI");

            foreach (Object obj in doomed.ToArray()) DestroyNow(obj);
            doomed.Clear();
            if (pendingScene != null) LoadScene();
            Time.time += Time.deltaTime;
        }

        static bool Live(Behaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void Step(Coroutine co)
        {
            co.steppedFrame = frameCount;
            try
            {
                if (!co.routine.MoveNext()) { coroutines.Remove(co); return; }
                // Any yielded value other than WaitForSeconds resumes the routine on the next
                // frame in this stub. That includes a nested IEnumerator or Coroutine, for which
                // Unity would wait until it finished.
                WaitForSeconds wait = co.routine.Current as WaitForSeconds;
                co.resumeAt = wait != null ? Time.time + wait.seconds : 0;
            }
            catch (Exception e)
            {
                coroutines.Remove(co);
                Debug.LogException(e);
            }
        }

        static void Guard(Action action)
        {
            try { action(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Send(Component c, string message)
        {
            Type type = c.GetType();
            string key = type.FullName + ":" + message;
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method == null) return;
            // A message method that returns an IEnumerator, such as a coroutine Start, is invoked
            // here and its result dropped. Unity would run it as a coroutine.
            try { method.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // Sends Awake, OnEnable and OnDisable to the components whose active state changed.
        internal static void Sync(GameObject go)
        {
            if (building || cloning > 0 || go.prefab || go.destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                if (active && !c.awoken) { c.awoken = true; Send(c, "Awake"); }
                bool enable = active && (!(c is Behaviour b) || b.enabled) && !c.destroyed;
                if (enable && !c.enabledSent) { c.enabledSent = true; Send(c, "OnEnable"); }
                else if (!enable && c.enabledSent) { c.enabledSent = false; Send(c, "OnDisable"); }
            }
            foreach (Transform child in go.transform) Sync(child.gameObject);
        }

        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            cloning++;
            GameObject clone = CloneTree(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            cloning--;
            clone.name = original.name + "(Clone)";
            Sync(clone);
            return clone;
        }

        internal static Component CloneComponent(Component original)
        {
            GameObject clone = Clone(original.gameObject);
            return clone.components[original.gameObject.components.IndexOf(original)];
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = original.transform is RectTransform
                ? new GameObject(original.name, typeof(RectTransform)) : new GameObject(original.name);
            go.tag = original.tag;
            go.active = original.active;
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            go.transform.SetParent(parent);
            foreach (Transform child in original.transform) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        // Copies what Unity serializes: public fields (and the enabled flag), pointing references
        // into the original's hierarchy at their clones.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                // Only public fields are copied here. Unity also copies private fields marked
                // SerializeField and skips public ones marked NonSerialized. Unity also
                // deep-copies serializable class instances and lists, which this stub shares by
                // reference.
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly) continue;
                    object value = field.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    else if (value is Object[] array)
                    {
                        Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                        for (int i = 0; i < array.Length; i++)
                            copy.SetValue(array[i] != null && map.TryGetValue(array[i], out Object m) ? m : array[i], i);
                        value = copy;
                    }
                    field.SetValue(to, value);
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null) return;
            if (obj is GameObject || obj is Component) { if (!doomed.Contains(obj)) doomed.Add(obj); }
            else obj.destroyed = true;
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.destroyed = true;
                objects.Remove(go);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c.enabledSent) { c.enabledSent = false; Send(c, "OnDisable"); }
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
            }
        }

        static void LoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.transform.root.gameObject.keep) DestroyNow(go);
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder registered");
                return;
            }
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) Sync(go);
            SceneManager.Loaded(new Scene(name));
        }
    }
}
