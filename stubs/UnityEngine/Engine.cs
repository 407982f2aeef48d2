// Stand-in for the Unity engine's player loop and services (UnityEngine: Time, Debug, PlayerPrefs, Resources,
// Application, WaitForSeconds, WaitUntil, WWW; UnityEngine.SceneManagement.SceneManager). Engine is the part
// the host program drives: it builds scenes through the builders the host registers and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        public static event Action<int> sceneLoaded;
        internal static event Action beforeFrame;
        internal static bool loading;
        internal static int activeScene = -1, pendingScene = -1, frame;
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(Object o, float at)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal class Timer { public MonoBehaviour owner; public string method; public float next, interval; }

        internal class Routine
        {
            public MonoBehaviour owner; public IEnumerator e; public bool done;
            object wait; float until; int frame;
            /// <summary>Runs to the next yield (when waiting, only once the wait is over); an exception, in the wait too, ends the routine.</summary>
            public void Advance(bool waiting = false)
            {
                try
                {
                    if (waiting && !Ready) return;
                    if (!e.MoveNext()) { done = true; return; }
                    wait = e.Current;
                    frame = Engine.frame;
                    if (wait is WaitForSeconds w) until = Time.time + w.seconds;
                }
                catch (Exception ex) { done = true; Debug.LogException(ex); }
            }
            /// <summary>
            /// A WWW or any other yielded object lets the routine go on in the next frame, whereas
            /// Unity holds a routine on a WWW until the download ends.
            /// </summary>
            bool Ready => frame < Engine.frame && (wait is WaitForSeconds ? Time.time >= until - 1e-4f : !(wait is WaitUntil u) || u.predicate());
        }

        /// <summary>Puts the engine back to a fresh process: no objects, prefs, time or network state.</summary>
        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            objects.Clear(); invokes.Clear(); routines.Clear(); doomed.Clear(); Resources.prefabs.Clear();
            PlayerPrefs.prefs.Clear(); Debug.lines.Clear(); GUI.shown.Clear(); AudioListener.pause = false;
            Application.platform = RuntimePlatform.LinuxPlayer;
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.axes.Clear();
            GPG_CloudSaveSystem.instance = null;
            Time.time = Time.timeSinceLevelLoad = 0; activeScene = pendingScene = -1;
            resetHooks?.Invoke();
        }
        internal static event Action resetHooks;

        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name) { isAsset = true };
            objects.Remove(go);
            Resources.prefabs[name] = go;
            return go;
        }

        public static void LoadScene(int index)
        {
            foreach (var g in objects.ToArray())
                if (!g.transform.root.gameObject.persistent) Kill(g);
            objects.RemoveAll(g => g.destroyed);
            activeScene = index; pendingScene = -1; Time.timeSinceLevelLoad = 0;
            loading = true;
            try { scenes[index](); }
            finally { loading = false; }
            foreach (var g in objects.Where(g => g.transform.parent == null).ToArray()) AwakeTree(g);
            sceneLoaded?.Invoke(index);
        }

        public static void Run(float seconds) { for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Step(); }

        public static void Step()
        {
            frame++;
            Time.time += Time.deltaTime; Time.timeSinceLevelLoad += Time.deltaTime;
            beforeFrame?.Invoke();
            // FixedUpdate runs exactly once per frame here, whereas Unity may run it zero or
            // several times in a frame to keep pace with fixedDeltaTime.
            Phase("FixedUpdate");
            Physics.Simulate(Time.deltaTime);
            Phase("Update");
            foreach (var t in invokes.Where(t => t.next <= Time.time + 1e-4f).OrderBy(t => t.next).ToArray())
            {
                if (!invokes.Contains(t)) continue;
                if (t.interval > 0) t.next += t.interval; else invokes.Remove(t);
                if (t.owner.destroyed) invokes.Remove(t); else Send(t.owner, t.method);
            }
            foreach (var r in routines.ToArray())
                if (!r.done && !r.owner.destroyed && r.owner.gameObject.activeInHierarchy) r.Advance(true);
            routines.RemoveAll(r => r.done || r.owner.destroyed);
            foreach (var d in doomed.Where(d => d.at <= Time.time + 1e-4f && d.at > 0).ToArray()) { doomed.Remove(d); Destroy(d.o, 0); }
            Phase("LateUpdate");
            Phase("OnGUI");
            foreach (var d in doomed.Where(d => d.at == 0).ToArray()) { doomed.Remove(d); Kill(d.o); }
            objects.RemoveAll(g => g.destroyed);
            if (pendingScene >= 0) LoadScene(pendingScene);
        }

        static IEnumerable<MonoBehaviour> Scripts() => objects.ToArray().Where(g => g.activeInHierarchy && !g.pendingDestroy)
            .SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(m => m.enabled && m.awoken && !m.pendingDestroy);

        static void Phase(string method)
        {
            foreach (var m in Scripts().ToArray())
            {
                if (!m.started && !m.pendingDestroy) { m.started = true; Send(m, "Start"); }
                Send(m, method);
            }
        }

        internal static void Awake(MonoBehaviour m)
        {
            m.awoken = true;
            Send(m, "Awake");
        }

        internal static void AwakeTree(GameObject g)
        {
            if (loading || g.isAsset || !g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour m && !m.awoken && !m.destroyed) Awake(m);
            foreach (var c in g.transform.children.ToArray()) AwakeTree(c.gameObject);
        }

        /// <summary>Calls a message by name along the class chain, at any access level; exceptions are logged.</summary>
        public static object Send(Component c, string method, params object[] args)
        {
            MethodInfo mi = Find(c.GetType(), method, args.Length);
            if (mi == null || c.destroyed) return null;
            try { return mi.Invoke(c, args); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
        }

        internal static MethodInfo Find(Type type, string method, int argc)
        {
            if (methods.TryGetValue((type, method + argc), out var mi)) return mi;
            for (Type t = type; t != null && mi == null; t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == argc);
            return methods[(type, method + argc)] = mi;
        }

        /// <summary>Sends a message to every awake script on an active object (Photon's callbacks go this way).</summary>
        public static void Broadcast(string method, params object[] args)
        {
            foreach (var m in objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(m => m.awoken))
                Send(m, method, args);
        }

        internal static void Destroy(Object o, float t)
        {
            if (!o) return;
            if (t > 0) { doomed.Add((o, Time.time + t)); return; }
            if (o is GameObject g) foreach (var x in GameObject.Tree(g)) x.pendingDestroy = true;
            else o.pendingDestroy = true;
            doomed.Add((o, 0));
        }

        static void Kill(Object o)
        {
            if (!o) return;
            if (o is Component c)
            {
                if (c is MonoBehaviour m && m.awoken) Send(m, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var g = (GameObject)o;
            foreach (var x in GameObject.Tree(g).ToArray())
            {
                foreach (var c2 in x.components.OfType<MonoBehaviour>().Where(m => m.awoken).ToArray()) Send(c2, "OnDestroy");
                foreach (var c2 in x.components) c2.destroyed = true;
                x.destroyed = true;
            }
            g.transform._parent?.children.Remove(g.transform);
        }

        /// <summary>Instantiate: copies the hierarchy and its components' fields, pointing references inside the copy into it.</summary>
        internal static GameObject Clone(GameObject src, Vector3? position, Quaternion? rotation, Action<GameObject> beforeAwake)
        {
            var map = new Dictionary<Object, Object>();
            bool was = loading;
            loading = true;
            GameObject root;
            try
            {
                root = CloneTree(src, map);
                foreach (var pair in map.Where(p => p.Key is Component))
                    for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (!f.IsNotSerialized && !f.IsInitOnly) CopyField(f, pair.Key, pair.Value, map);
            }
            finally { loading = was; }
            root.name = src.name + "(Clone)";
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            beforeAwake?.Invoke(root);
            AwakeTree(root);
            return root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType()) { tag = src.tag, activeSelf = src.activeSelf };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Where(c => !(c is Transform))) map[c] = go.AddComponent(c.GetType());
            foreach (var child in src.transform.children) CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyField(FieldInfo f, object from, object to, Dictionary<Object, Object> map)
        {
            object v = f.GetValue(from);
            Object Map(Object o) => o != null && map.TryGetValue(o, out var m) ? m : o;
            // Other reference fields, such as lists or plain class instances, are not copied and
            // keep the values the new component was built with, unlike Unity, which copies
            // serialized lists and serializable classes.
            if (f.FieldType.IsValueType || v is string) f.SetValue(to, v);
            else if (v is Object o) f.SetValue(to, Map(o));
            else if (v is Array a && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
            {
                var copy = Array.CreateInstance(f.FieldType.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Map((Object)a.GetValue(i)), i);
                f.SetValue(to, copy);
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 seconds, so each Step advances time by exactly this much, unlike Unity,
        /// where frame time varies with the frame rate.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public static class Debug
    {
        public static readonly List<string> lines = new List<string>();
        public static void Log(object message) => Write(message + string.Empty);
        public static void LogError(object message) => Write("ERROR " + message);
        public static void LogException(Exception ex) => Write($"EXCEPTION {ex.GetType().Name}: {ex.Message} {ex.StackTrace?.Split('\n').FirstOrDefault()?.Trim()}");
        static void Write(string line)
        {
            lines.Add(line);
            Console.WriteLine(line);
        }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        /// <summary>
        /// A key stored by SetInt comes back here as its text, whereas Unity returns the default
        /// when the stored type differs; nothing is written to disk.
        /// </summary>
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out var v) ? v + string.Empty : defaultValue;
        public static void SetString(string key, string value) => prefs[key] = value;
        /// <summary>
        /// A string value goes through Convert.ToInt32, which throws on text that is not a number,
        /// whereas Unity returns the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        /// <summary>
        /// The type argument is ignored and any prefab registered under the path is returned, while
        /// Unity returns only an asset of the requested type.
        /// </summary>
        public static Object Load(string path, Type type) => prefabs.TryGetValue(path, out var go) ? go : null;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string dataPath = System.IO.Path.GetTempPath();
        public static bool isEditor => platform.ToString().EndsWith("Editor");
        public static int loadedLevel => Engine.activeScene;
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { public readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitUntil : YieldInstruction { public readonly Func<bool> predicate; public WaitUntil(Func<bool> predicate) { this.predicate = predicate; } }

    /// <summary>The web: no request leaves the machine; it logs its URL and is done.</summary>
    public class WWW : YieldInstruction
    {
        public readonly string url;
        public WWW(string url) { this.url = url; Debug.Log("WWW (no network): " + url); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public int buildIndex; }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
        public static void LoadScene(int index) => Engine.pendingScene = index;
    }
}
