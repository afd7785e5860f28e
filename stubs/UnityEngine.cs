// Stand-in for the Unity engine (UnityEngine): the members that the game scripts call, and the part of
// the engine that runs them: Awake, Start, Update and OnDisable, frames, coroutines and Invoke on scaled
// time, Instantiate, Find, DontDestroyOnLoad and scene loads. Engine is the host's side: it runs frames
// and has each loaded scene built by BuildScene, since the scenes themselves are not here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;
        public string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Copies the tree with its components, points references inside it at the copy, then wakes it.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent) {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Engine.Copy(original, map);
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                foreach (FieldInfo f in Engine.Fields(c.GetType()))
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mine)) f.SetValue(c, mine);
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent);
            Engine.Wake(copy);
            return copy;
        }

        /// <summary>
        /// Here the object leaves the hierarchy and compares equal to null at once, and no
        /// OnDestroy is sent. Unity delays destruction until after the current Update loop and
        /// calls OnDestroy.
        /// </summary>
        public static void Destroy(Object obj) {
            if (obj == null) return;
            if (obj is GameObject g) {
                Engine.Disable(g);
                foreach (GameObject d in Engine.Tree(g, false).ToList()) {
                    d.destroyed = true;
                    d.components.ForEach(c => c.destroyed = true);
                }
                Engine.Detach(g.transform);
            } else if (obj is Component c) {
                if (c is MonoBehaviour b && b.awoken && Engine.Live(c.gameObject)) Engine.Send(b, "OnDisable");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            } else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.kept = true;
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, kept;
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.roots.Add(this);
        }

        /// <summary>
        /// Deactivating sends OnDisable as Unity does, but activating sends no OnEnable, which
        /// Unity would send. Only scripts not yet woken get Awake.
        /// </summary>
        public void SetActive(bool value) {
            if (value == active) return;
            if (!value) Engine.Disable(this);
            active = value;
            if (value) Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new() {
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is MonoBehaviour) Engine.Wake(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() =>
            Engine.Tree(this, true).SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>
        /// This stub needs the whole name to match, while Unity's Find also takes a path of names
        /// joined by '/'.
        /// </summary>
        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(g => g.name == name);
        /// <summary>
        /// A tag that is not defined gives null here, and the next method gives an empty array.
        /// Unity throws a UnityException for a tag not defined in the tag manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Active().FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Active().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 position { get; set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Unity's SetParent with one argument keeps the world position, rotation and scale by
        /// changing local values. Here localScale stays as it was, and position is not tied to the
        /// parent.
        /// </summary>
        public void SetParent(Transform p) {
            Engine.Detach(this);
            parent = p;
            if (p != null) p.children.Add(this); else Engine.roots.Add(gameObject);
        }
    }

    public class MonoBehaviour : Component {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) {
            var r = new Engine.Routine { owner = this, body = routine, frame = Engine.frame };
            Engine.coroutines.Add(r);
            Engine.Step(r);
        }

        public void StopAllCoroutines() => Engine.coroutines.RemoveAll(r => r.owner == this);

        /// <summary>
        /// This runs as a coroutine, so StopAllCoroutines cancels a pending Invoke here. In Unity
        /// only CancelInvoke does.
        /// </summary>
        public void Invoke(string methodName, float time) => StartCoroutine(Invoked(methodName, time));

        IEnumerator Invoked(string methodName, float time) {
            yield return new WaitForSeconds(time);
            Engine.Send(this, methodName);
        }
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The host's side of the engine: frames, scene loads and a clean start for tests.</summary>
    public static class Engine {
        public const float frameTime = 1f / 60;
        /// <summary>Builds the named scene's objects; their scripts wake once it returns.</summary>
        public static Action<string> BuildScene;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Routine> coroutines = new List<Routine>();
        internal static string pending;
        internal static int frame;
        static bool loading;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal class Routine {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wait;
            public int frame;
        }

        /// <summary>Takes an object out of the scene, to be kept as a prefab for Instantiate.</summary>
        public static GameObject Prefab(GameObject template) {
            roots.Remove(template);
            return template;
        }

        public static void Wait(float seconds) {
            for (int i = 0; i < Math.Round(seconds / frameTime); i++) Frame();
        }

        public static void Frame() {
            frame++;
            Time.deltaTime = frameTime * Time.timeScale;
            List<MonoBehaviour> live = Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started && Alive(b))) {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in live.Where(Alive)) Send(b, "Update");
            foreach (Routine r in coroutines.ToArray()) {
                if (!coroutines.Contains(r) || r.frame == frame) continue;
                if (!Alive(r.owner)) coroutines.Remove(r);
                else if ((r.wait -= Time.deltaTime) <= 1e-4f) Step(r);
            }
            DG.Tweening.DOTween.Update(Time.deltaTime, frameTime);
            if (pending != null) {
                string scene = pending;
                pending = null;
                Load(scene);
            }
        }

        /// <summary>Unloads every object not kept by DontDestroyOnLoad, then builds and wakes the scene.</summary>
        public static void Load(string scene) {
            foreach (GameObject g in roots.Where(g => !g.kept).ToArray()) Object.Destroy(g);
            SceneManagement.SceneManager.active = scene;
            loading = true;
            BuildScene?.Invoke(scene);
            loading = false;
            foreach (GameObject g in roots.ToArray()) Wake(g);
        }

        public static void Reset() {
            foreach (GameObject g in roots.ToArray()) Object.Destroy(g);
            coroutines.Clear();
            DG.Tweening.DOTween.KillAll();
            pending = null;
            Time.timeScale = 1;
        }

        internal static void Step(Routine r) {
            if (!r.body.MoveNext()) coroutines.Remove(r);
            else r.wait = r.body.Current is WaitForSeconds w ? w.seconds : 0;
        }

        internal static void Send(MonoBehaviour b, string message) {
            var key = (b.GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo m))
                methods[key] = m = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static bool Live(GameObject g) {
            if (g.destroyed || !g.activeInHierarchy) return false;
            while (g.transform.parent != null) g = g.transform.parent.gameObject;
            return roots.Contains(g);
        }

        static bool Alive(MonoBehaviour b) => !b.destroyed && Live(b.gameObject);

        internal static void Wake(GameObject g) {
            if (loading || !Live(g)) return;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray()) {
                if (b.awoken || b.destroyed) continue;
                b.awoken = true;
                Send(b, "Awake");
                if (!Live(g)) return;
            }
            foreach (Transform c in g.transform.children.ToArray()) Wake(c.gameObject);
        }

        internal static void Disable(GameObject g) {
            if (!Live(g)) return;
            foreach (GameObject d in Tree(g, true).ToList())
                foreach (MonoBehaviour b in d.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToArray()) Send(b, "OnDisable");
        }

        internal static void Detach(Transform t) {
            if (t.parent != null) t.parent.children.Remove(t); else roots.Remove(t.gameObject);
        }

        internal static IEnumerable<GameObject> Tree(GameObject g, bool activeOnly) {
            if (activeOnly && !g.active) yield break;
            yield return g;
            foreach (Transform c in g.transform.children.ToArray())
                foreach (GameObject d in Tree(c.gameObject, activeOnly)) yield return d;
        }

        internal static IEnumerable<GameObject> Active() => roots.ToArray().SelectMany(g => Tree(g, true));

        /// <summary>The fields a copy takes over: those of the script or part itself, not the engine's.</summary>
        internal static IEnumerable<FieldInfo> Fields(Type t) {
            for (; t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        internal static GameObject Copy(GameObject s, Dictionary<Object, Object> map) {
            var g = new GameObject(s.name) { tag = s.tag, active = s.active };
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.localScale = s.transform.localScale;
            g.transform.position = s.transform.position;
            foreach (Component c in s.components.Where(c => !(c is Transform))) {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = g;
                g.components.Add(n);
                map[c] = n;
                foreach (FieldInfo f in Fields(c.GetType())) f.SetValue(n, f.GetValue(c));
            }
            foreach (Transform child in s.transform.children) Copy(child.gameObject, map).transform.SetParent(g.transform);
            return g;
        }
    }

    public static class Time {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; internal set; }
    }

    public static class Screen {
        public static int width { get; private set; }
        public static int height { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen) {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>Kept in PlayerPrefs.txt beside the program, one key a line, written on each change.</summary>
    public static class PlayerPrefs {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, object> prefs;

        static Dictionary<string, object> Prefs {
            get {
                if (prefs == null) {
                    prefs = new Dictionary<string, object>();
                    if (File.Exists(path))
                        foreach (string[] p in File.ReadAllLines(path).Select(l => l.Split('\t', 3)))
                            prefs[p[0]] = p[1] == "i" ? int.Parse(p[2]) : (object)p[2];
                }
                return prefs;
            }
        }

        public static int GetInt(string key) => Prefs.TryGetValue(key, out object v) && v is int i ? i : 0;
        public static string GetString(string key) => Prefs.TryGetValue(key, out object v) && v is string s ? s : "";
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll() {
            Prefs.Clear();
            Save();
        }

        static void Set(string key, object value) {
            if (Prefs.TryGetValue(key, out object old) && old.Equals(value)) return;
            Prefs[key] = value;
            Save();
        }

        public static void Save() =>
            File.WriteAllLines(path, Prefs.Select(p => p.Key + "\t" + (p.Value is int ? "i" : "s") + "\t" + p.Value));
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) =>
            new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    /// <summary>Blank placeholder art.</summary>
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Material {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class SpriteRenderer : Component {
        public Material material { get; } = new Material();
    }

    /// <summary>Plays nothing: it only keeps what it was told to play.</summary>
    public class AudioSource : Component {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => isPlaying = true;
    }
}
