// Stand-in for the engine's player loop (the host program's side of UnityEngine): scenes, life
// cycle messages, coroutines, the fixed 1/60 s frame, input, Time, Application, Debug, PlayerPrefs
// and Resources. The start (example/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> s_roots = new List<GameObject>();
        static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        internal static Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        static List<Coroutine> s_coroutines = new List<Coroutine>();
        static List<Object> s_toDestroy = new List<Object>();
        static List<GameObject> s_loading;
        internal static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        internal static bool s_mouseUp;
        static GameObject s_clicked;
        public static int frameCount;

        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

        // A prefab is kept out of the scene: it is only read by Resources.Load and Instantiate.
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            s_roots.Remove(prefab);
            if (s_loading != null) s_loading.Remove(prefab);
            s_prefabs[path] = prefab;
        }

        // Builds the scene, then wakes its objects in hierarchy order, as loading a scene file does.
        public static void LoadScene(string name)
        {
            List<GameObject> outer = s_loading;
            s_loading = new List<GameObject>();
            s_scenes[name]();
            List<GameObject> built = s_loading.Where(g => g.transform.parent == null && s_roots.Contains(g)).ToList();
            s_loading = outer;
            foreach (GameObject root in built) RefreshTree(root);
        }

        internal static void AddRoot(GameObject go)
        {
            s_roots.Add(go);
            if (s_loading != null) s_loading.Add(go);
        }

        static bool Loading(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (s_loading != null && s_loading.Contains(t.gameObject)) return true;
            return !s_roots.Contains(Root(go));
        }
        static GameObject Root(GameObject go) { Transform t = go.transform; while (t.parent != null) t = t.parent; return t.gameObject; }

        // Brings a behaviour's Awake/OnEnable/OnDisable up to date with its object's active state.
        internal static void Refresh(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.m_destroyed || Loading(b.gameObject)) return;
            if (!mb.m_awoken && b.gameObject.activeInHierarchy) { mb.m_awoken = true; mb.Send("Awake"); }
            bool live = mb.m_awoken && b.enabled && b.gameObject.activeInHierarchy;
            if (live == mb.m_live) return;
            mb.m_live = live;
            mb.Send(live ? "OnEnable" : "OnDisable");
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToList()) if (c is Behaviour) Refresh((Behaviour)c);
            foreach (Transform child in go.transform.m_children.ToList()) RefreshTree(child.gameObject);
        }

        static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.m_children.ToList())
                foreach (GameObject g in Walk(child.gameObject)) yield return g;
        }
        public static IEnumerable<GameObject> AllObjects() { return s_roots.ToList().SelectMany(Walk); }
        internal static IEnumerable<Component> AllComponents() { return AllObjects().SelectMany(g => g.m_components.ToList()); }
        static List<MonoBehaviour> Live() { return AllComponents().OfType<MonoBehaviour>().Where(b => b.m_live).ToList(); }

        // The active object of that name, as the typed commands and the tests find it.
        public static GameObject Find(string name) { return AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy); }

        // Copies a hierarchy with its components' serialized fields; references to parts of the
        // original hierarchy point at the copy's own parts.
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            List<GameObject> outer = s_loading;
            s_loading = new List<GameObject>();
            GameObject copy = CopyTree(original, map);
            // Serialized fields that hold lists or other plain objects end up shared by the
            // original and the copy, as only Unity objects and arrays of them are remapped;
            // Unity's Instantiate gives the copy its own serialized lists and objects.
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
                            f.SetValue(pair.Value, MapValue(f.GetValue(pair.Key), map));
            s_loading = outer;
            if (s_loading != null) s_loading.Add(copy);
            RefreshTree(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name + (map.Count == 0 ? "(Clone)" : ""), src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_components.Where(c => !(c is Transform)))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.m_components.Add(copy);
                map[c] = copy;
                if (c is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
            }
            foreach (Transform child in src.transform.m_children)
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) return map.ContainsKey(o) ? map[o] : o;
            Array array = value as Array;
            if (array == null || !typeof(Object).IsAssignableFrom(array.GetType().GetElementType())) return value;
            Array copy = (Array)array.Clone();
            for (int i = 0; i < copy.Length; i++) copy.SetValue(MapValue(copy.GetValue(i), map), i);
            return copy;
        }

        // Destruction happens at the end of the frame, as the engine does it.
        internal static void Destroy(Object obj) { s_toDestroy.Add(obj); }

        // Every behaviour of the objects is disabled, then destroyed, and only then are the objects gone.
        static void DestroyNow(IEnumerable<GameObject> objects)
        {
            List<GameObject> all = objects.Where(g => !g.m_destroyed).SelectMany(Walk).Distinct().Reverse().ToList();
            List<MonoBehaviour> behaviours = all.SelectMany(g => g.m_components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => b.m_live)) { b.m_live = false; b.Send("OnDisable"); }
            foreach (MonoBehaviour b in behaviours.Where(b => b.m_awoken)) b.Send("OnDestroy");
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_components) c.m_destroyed = true;
                g.m_destroyed = true;
                if (g.transform.parent != null) g.transform.parent.m_children.Remove(g.transform); else s_roots.Remove(g);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_routine = routine, m_owner = owner };
            if (Step(c)) s_coroutines.Add(c);
            return c;
        }

        // Runs the coroutine to its next yield; false when it has ended or failed.
        static bool Step(Coroutine c)
        {
            try { return c.m_routine.MoveNext(); }
            catch (Exception e) { Debug.LogError("Coroutine of " + c.m_owner.GetType().Name + ": " + e); return false; }
        }

        /// <summary>
        /// Only WaitForSeconds holds a coroutine back; any other yielded value, a nested coroutine
        /// included, resumes it on the next frame, whereas Unity waits for the nested one to end.
        /// </summary>
        static bool Waiting(Coroutine c)
        {
            WaitForSeconds wait = c.m_routine.Current as WaitForSeconds;
            return wait != null && Time.time < wait.m_until;
        }

        // One frame: clicks, Start, Update, coroutines, then the destroyed objects go.
        public static void Frame()
        {
            frameCount++;
            if (s_clicked != null) Click(s_clicked);
            s_clicked = null;
            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour b in live.Where(b => !b.m_started && b.m_live)) { b.m_started = true; b.Send("Start"); }
            foreach (MonoBehaviour b in Live()) if (b.m_started) b.Send("Update");
            foreach (Coroutine c in s_coroutines.ToList())
                if (c.m_owner == null || !c.m_owner.gameObject.activeInHierarchy) s_coroutines.Remove(c);
                else if (!Waiting(c) && !Step(c)) s_coroutines.Remove(c);
            // Only destroyed GameObjects are removed; a component passed to Destroy stays on its
            // object here, unlike Unity, which removes it.
            DestroyNow(s_toDestroy.OfType<GameObject>().ToList());
            s_toDestroy.Clear();
            s_keys.Clear();
            s_mouseUp = false;
        }

        public static void RunSeconds(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++) Frame();
        }

        public static void PressKey(KeyCode key) { s_keys.Add(key); }

        // Presses the object on the next frame: its click handlers, its button's listeners (when
        // interactable) and a mouse release. A null object is a release that hits nothing.
        public static void PressObject(GameObject go)
        {
            s_clicked = go;
            s_mouseUp = true;
        }

        static void Click(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            // Only handlers on the pressed object itself are called; Unity hands the click up to
            // the nearest parent that has one.
            foreach (EventSystems.IPointerClickHandler h in go.m_components.OfType<EventSystems.IPointerClickHandler>().ToList())
                h.OnPointerClick(new EventSystems.PointerEventData { selectedObject = go });
            UI.Button button = go.GetComponent<UI.Button>();
            if (button != null && button.interactable && button.enabled) button.onClick.Invoke();
        }

        public static void Focus(bool focus)
        {
            foreach (MonoBehaviour b in Live()) b.Send("OnApplicationFocus", focus);
        }

        // Ends the run: every object is destroyed and the preferences are written.
        public static void Quit()
        {
            // No OnApplicationQuit is sent here, unlike Unity, which sends it to the behaviours
            // before tearing the scene down.
            DestroyNow(s_roots.ToList());
            s_coroutines.Clear();
            s_toDestroy.Clear();
            PlayerPrefs.Save();
            PlayerPrefs.s_loaded = false;
        }
    }

    public class WaitForSeconds
    {
        internal float m_until;
        public WaitForSeconds(float seconds) { m_until = Time.time + seconds; }
    }

    public static class Time
    {
        public const float deltaTime = 1f / 60;
        /// <summary>
        /// Setting it changes neither time nor deltaTime here; in Unity a value of 0 stops both.
        /// </summary>
        public static float timeScale = 1;
        public static float time { get { return Engine.frameCount * deltaTime; } }
        /// <summary>
        /// This is game time, not the wall clock that Unity reports, so 60 frames read as one
        /// second however long they took.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
    }

    public enum KeyCode { LeftArrow, RightArrow }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch { public TouchPhase phase; public Vector2 position; }

    // No touches and no pointer position: the typed commands press keys and buttons.
    public static class Input
    {
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { return new Touch(); }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        /// <summary>
        /// Never true: a pressed object reports a release on its frame but no press, unlike Unity's
        /// real pointer.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.s_mouseUp; }
        public static bool GetKeyDown(KeyCode key) { return Engine.s_keys.Contains(key); }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static void LoadLevelAdditive(string name) { Engine.LoadScene(name); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    // Kept in a file: PLAYERPREFS_PATH, or playerprefs.txt in the current folder.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values = new Dictionary<string, string>();
        internal static bool s_loaded;
        static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.txt"; } }

        static Dictionary<string, string> Values()
        {
            if (s_loaded) return s_values;
            s_loaded = true;
            s_values = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
            return s_values;
        }

        public static void SetInt(string key, int value) { Values()[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values()[key] = value.ToString("R", CultureInfo.InvariantCulture); }
        public static int GetInt(string key, int defaultValue = 0) { string v; return Values().TryGetValue(key, out v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { string v; return Values().TryGetValue(key, out v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static void DeleteAll() { Values().Clear(); }
        public static void Save() { if (s_loaded) File.WriteAllLines(FilePath, s_values.Select(p => p.Key + "\t" + p.Value)); }
    }

    // A prefab registered by the scene under the path, else the file under Resources/ with that
    // name, typed by its extension.
    public static class Resources
    {
        static Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, null); }

        static Object Load(string path, Type type)
        {
            if (Engine.s_prefabs.ContainsKey(path)) return Engine.s_prefabs[path];
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            string key = file + (type == typeof(Sprite) ? ":sprite" : "");
            if (!s_assets.ContainsKey(key)) s_assets[key] = Read(file, type);
            return s_assets[key];
        }

        static Object Read(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file))
            {
                case ".wav": return new AudioClip { name = name };
                case ".png":
                    Texture2D texture = new Texture2D(1, 1) { name = name };
                    // The image is never read: each .png gives a 1×1 texture, where Unity loads
                    // the real pixels and size.
                    return type == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)) : texture;
                default: return new TextAsset { name = name, bytes = File.ReadAllBytes(file) };
            }
        }
    }

    /// <summary>
    /// Only bytes are filled; Unity's TextAsset also offers the content as text.
    /// </summary>
    public class TextAsset : Object { public byte[] bytes; }
}
