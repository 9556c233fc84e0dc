// Stand-in for the Unity engine, which can't be had here: only the members that the game's scripts
// and the start call. It runs the scripts as the engine does: Awake and OnEnable on activation,
// Start before the first Update, coroutines and tweens on one frame loop that Engine.Advance drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public enum TextAnchor { MiddleCenter }

    public static class Time
    {
        public static float timeScale = 1, deltaTime, unscaledDeltaTime, time, unscaledTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public static class Screen
    {
        // No device here: the dpi of a common desktop screen.
        public static float dpi = 96;
    }

    public static class Application
    {
        /// <summary>
        /// Nothing here reads this value, and frames come only from Engine.Advance in steps of at
        /// most 1/60 s; Unity paces its frames by it.
        /// </summary>
        public static int targetFrameRate = -1;
        // No browser here: the address is printed.
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>
        /// NextDouble stays below 1, so max is never returned here, while Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static int RandomRange(int min, int max) => Range(min, max);
    }

    /// <summary>Kept in a file between runs once the start names one; only in memory otherwise.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values = new Dictionary<string, string>();
        static string file;

        public static void Load(string path)
        {
            file = path;
            if (File.Exists(path))
                values = File.ReadAllLines(path).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1]);
        }

        /// <summary>
        /// A stored text that is not an integer makes int.Parse throw here, where Unity returns the
        /// default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static string GetString(string key) => values.TryGetValue(key, out var v) ? v : "";
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        /// <summary>
        /// Each set rewrites the whole file at once, while Unity writes on Save or on quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            values[key] = value;
            if (file != null)
                File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T[] FindObjectsOfType<T>() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Only GameObjects can be destroyed here: a Component throws on the cast, while Unity
        /// destroys just that component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) => Engine.doomed.Add(((GameObject)obj, Time.time + t));

        /// <summary>A copy of the object with its components and children; references are not remapped.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Copy((GameObject)(Object)original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.SetActive(((GameObject)(Object)original).activeSelf);
            return (T)(Object)copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, activeSelf = parent != null && original.activeSelf };
            copy.transform.SetParent(parent);
            var from = original.transform;
            copy.transform.localPosition = from.localPosition;
            copy.transform.localScale = from.localScale;
            copy.transform.eulerAngles = from.eulerAngles;
            foreach (var c in original.components.Where(c => c != from))
                copy.components.Add(c.Copy(copy));
            foreach (var child in from.children)
                Copy(child.gameObject, copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        internal List<Component> components = new List<Component>();
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            components.Add(new RectTransform { gameObject = this });
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component
        {
            var c = Activator.CreateInstance<T>();
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && c is MonoBehaviour b)
                b.Enable(true);
            return c;
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy)
                Activate(value);
        }

        internal void Activate(bool on)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                b.Enable(on);
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    child.gameObject.Activate(on);
        }

        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component Copy(GameObject owner)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = owner;
            return c;
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// rotation is a separate field that eulerAngles never updates, unlike Unity, where both
        /// read the same rotation.
        /// </summary>
        public Vector3 localPosition, eulerAngles, localScale = Vector3.one;
        public Quaternion rotation;
        Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // World position is the sum of the local offsets up the chain; parent rotation and
            // scale are ignored, unlike Unity.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform newParent)
        {
            var world = position;
            _parent?.children.Remove(this);
            _parent = newParent;
            _parent?.children.Add(this);
            position = world;
        }

        public Transform GetChild(int index) => children[index];
    }

    /// <summary>Every object here has one, so the UI's GetComponent of it always finds it.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal object current;
        internal float until;
        internal bool done;

        internal bool Ready => current switch {
            WaitForSeconds _ => Time.time >= until,
            WWW w => w.isDone,
            Coroutine c => c.done,
            _ => true,
        };
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        /// <summary>The step that is running goes on to its yield; nothing resumes after it.</summary>
        public void StopAllCoroutines()
        {
            foreach (var c in coroutines)
                c.done = true;
            coroutines.Clear();
        }

        internal void Step(Coroutine c)
        {
            bool more = false;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); }
            if (!more || c.done)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            c.current = c.routine.Current;
            if (c.current is WaitForSeconds w)
                c.until = Time.time + w.seconds;
        }

        internal void Enable(bool on)
        {
            if (on && !awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (!on)
                StopAllCoroutines();
            Send(on ? "OnEnable" : "OnDisable");
        }

        /// <summary>Calls the script's message by name, as the engine does; an exception is logged.</summary>
        internal object Send(string message)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null)
                    continue;
                try { return method.Invoke(this, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
            }
            return null;
        }

        internal override Component Copy(GameObject owner)
        {
            var c = (MonoBehaviour)base.Copy(owner);
            c.awoken = c.started = false;
            c.coroutines = new List<Coroutine>();
            return c;
        }
    }

    /// <summary>The frame loop: one call advances it by a given time, in frames of at most 1/60 s.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(GameObject obj, float at)> doomed = new List<(GameObject, float)>();

        public static void Advance(float seconds)
        {
            for (; seconds > 1e-5f; seconds -= 1 / 60f)
                Frame(Math.Min(seconds, 1 / 60f));
        }

        static void Frame(float dt)
        {
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            var live = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var b in live.Where(b => !b.started))
            {
                b.started = true;
                if (b.Send("Start") is IEnumerator routine)
                    b.StartCoroutine(routine);
            }
            foreach (var b in live.Where(b => b.gameObject.activeInHierarchy))
                b.Send("Update");
            foreach (var b in live)
                foreach (var c in b.coroutines.ToArray())
                    if (!c.done && c.Ready)
                        b.Step(c);
            DG.Tweening.DOTween.Update();
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToArray())
            {
                doomed.Remove(d);
                Destroy(d.obj);
            }
        }

        static void Destroy(GameObject obj)
        {
            if (obj.activeInHierarchy)
                obj.Activate(false);
            foreach (var child in obj.transform.children.ToArray())
                Destroy(child.gameObject);
            obj.transform.SetParent(null);
            obj.destroyed = true;
            obj.components.ForEach(c => c.destroyed = true);
            objects.Remove(obj);
        }

        /// <summary>Unloads everything and clears the saved values: a new run, for the tests.</summary>
        public static void Reset()
        {
            foreach (var o in objects.ToArray())
                Destroy(o);
            doomed.Clear();
            PlayerPrefs.values.Clear();
            Time.timeScale = 1;
            DG.Tweening.DOTween.tweens.Clear();
        }
    }

    public class Behaviour : Component { }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns the first active Camera, with no check of the MainCamera tag that Unity
        /// requires.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public void Play() => Console.WriteLine("Sound: " + clip.name + (loop ? " (loop)" : ""));
        /// <summary>
        /// Stop and Pause do nothing and Play only prints, so nothing ever sounds.
        /// </summary>
        public void Stop() { }
        public void Pause() { }
    }

    public static class Resources
    {
        /// <summary>Reads a WAV file under Resources/ beside the build; null when there is none.</summary>
        public static Object Load(string path)
        {
            // Only WAV files load, unlike Unity's Resources.Load of any asset. Length assumes a
            // 44-byte header and the byte rate at offset 28, so 88244 bytes at 88200 bytes a
            // second give 1 s.
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".wav");
            if (!File.Exists(file))
                return null;
            var bytes = File.ReadAllBytes(file);
            return new AudioClip { name = Path.GetFileName(path), length = (bytes.Length - 44f) / BitConverter.ToInt32(bytes, 28) };
        }
    }

    /// <summary>A real HTTP GET.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<string> task;
        public WWW(string url) { task = client.GetStringAsync(url); }
        public bool isDone => task.IsCompleted;
        public string text => task.IsCompletedSuccessfully ? task.Result : "";
    }

    public class Material : Object { }

    public class Font : Object
    {
        public Material material;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    /// <summary>A Renderer itself, so that its GetComponent of one finds it.</summary>
    public class TextMesh : Renderer
    {
        public Font font;
        public TextAnchor anchor;
        public int fontSize;
        public Color color;
        public string text;
    }

    public class Sprite : Object { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color = new Color(1, 1, 1, 1);
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Component
    {
        public int pixelDragThreshold = 10;
    }
}
