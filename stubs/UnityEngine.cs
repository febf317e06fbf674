// A plain stand-in for the UnityEngine part of the Unity engine, not the engine: only what the
// scripts in src/ call, plus Host, the little that a host program needs to play a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side: scene objects, assets, frames, held keys, shaders and scene builders.
    /// </summary>
    public static class Host
    {
        public const double FrameTime = 0.02;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<KeyCode, (int first, int last)> held = new Dictionary<KeyCode, (int, int)>();
        static List<Routine> routines = new List<Routine>();
        internal static string pendingScene;
        internal static int frameCount;
        internal static double gameTime, realTime;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double resumeAt;
            public int frame;
        }

        /// <summary>Scene objects in creation order, assets left out.</summary>
        public static IEnumerable<GameObject> Objects => all;

        public static void Reset()
        {
            foreach (var g in all.ToList())
            {
                g.destroyed = true;
            }
            all.Clear();
            doomed.Clear();
            shaders.Clear();
            held.Clear();
            routines.Clear();
            Scenes.Clear();
            pendingScene = null;
            frameCount = 0;
            gameTime = realTime = 0;
            Time.timeScale = 1f;
            UsePrefs(null);
        }

        /// <summary>Keeps PlayerPrefs in this file (in memory when null), reading what it holds.</summary>
        public static void UsePrefs(string file)
        {
            PlayerPrefs.values.Clear();
            PlayerPrefs.file = file;
            if (file != null && File.Exists(file))
            {
                foreach (var line in File.ReadAllLines(file))
                {
                    var parts = line.Split('=');
                    PlayerPrefs.values[parts[0]] = int.Parse(parts[1]);
                }
            }
        }

        /// <summary>Takes the object and its children out of the scene: a prefab or template.</summary>
        public static void MarkAsset(GameObject asset)
        {
            all.Remove(asset);
            foreach (Transform child in asset.transform)
            {
                MarkAsset(child.gameObject);
            }
        }

        public static Shader AddShader(string name)
        {
            return shaders[name] = new Shader { name = name };
        }

        /// <summary>Holds the key down for the next frames, the first of which sees it go down.</summary>
        public static void HoldKey(KeyCode key, int frames)
        {
            held[key] = (frameCount + 1, frameCount + frames);
        }

        internal static bool Held(KeyCode key, bool firstOnly)
        {
            return held.TryGetValue(key, out var h) && (firstOnly ? frameCount == h.first : frameCount >= h.first && frameCount <= h.last);
        }

        internal static bool Due(double at)
        {
            return gameTime + 1e-6 >= at;
        }

        public static void LoadScene(string name)
        {
            foreach (var g in all.Where(g => g.transform.parentT == null && !g.kept).ToList())
            {
                DestroyNow(g);
            }
            Scenes[name]();
        }

        /// <summary>Runs one frame; a UI press, if any, comes after Start and before Update.</summary>
        public static void Frame(Action press = null)
        {
            frameCount++;
            realTime += FrameTime;
            gameTime += FrameTime * Time.timeScale;
            var behaviours = all.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours.Where(b => !b.awoken && Live(b)))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (var b in behaviours.Where(b => b.awoken && !b.started && Live(b)))
            {
                b.started = true;
                Send(b, "Start");
            }
            press?.Invoke();
            foreach (var b in behaviours.Where(b => b.started && Live(b)))
            {
                Send(b, "Update");
            }
            foreach (var r in routines.ToList())
            {
                if (r.owner.gameObject.Marked)
                {
                    routines.Remove(r);
                }
                else if (frameCount > r.frame && Due(r.resumeAt))
                {
                    routines.Remove(r);
                    Resume(r);
                }
            }
            foreach (var b in behaviours.Where(b => b.started && Live(b)))
            {
                Send(b, "LateUpdate");
            }
            foreach (var o in doomed.Where(o => Due(o.destroyAt)).ToList())
            {
                doomed.Remove(o);
                if (o is GameObject g)
                {
                    DestroyNow(g);
                }
                o.destroyed = true;
            }
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        static bool Live(MonoBehaviour b)
        {
            return !b.gameObject.Marked && b.gameObject.activeInHierarchy;
        }

        /// <summary>Callers pick only live behaviours, checked just before each call.</summary>
        static void Send(MonoBehaviour b, string message)
        {
            var method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            method?.Invoke(b, null);
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            Resume(new Routine { owner = owner, body = body });
        }

        static void Resume(Routine r)
        {
            if (!r.body.MoveNext())
            {
                return;
            }
            // Anything but WaitForSeconds, such as `yield return null`, waits for the next frame.
            r.resumeAt = gameTime + (r.body.Current is WaitForSeconds wait ? wait.seconds : 0);
            r.frame = frameCount;
            routines.Add(r);
        }

        static void DestroyNow(GameObject g)
        {
            foreach (var child in g.transform.children.ToList())
            {
                DestroyNow(child.gameObject);
            }
            g.transform.parentT?.children.Remove(g.transform);
            g.destroyed = true;
            all.Remove(g);
        }

        internal static GameObject Copy(GameObject source, Transform parent)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            copy.components.Clear();
            foreach (var c in source.components)
            {
                copy.components.Add(c.CopyFor(copy));
            }
            copy.transform = (Transform)copy.components[0];
            copy.transform.parentT = parent;
            parent?.children.Add(copy.transform);
            foreach (var child in source.transform.children)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }
    }

    public enum HideFlags { DontSave }
    public enum KeyCode { W, S, UpArrow, DownArrow }
    public enum ForceMode { Acceleration }

    public class SerializeField : Attribute { }

    public class Object
    {
        public string name;
        public HideFlags hideFlags;
        internal bool destroyed;
        internal double destroyAt = double.PositiveInfinity;

        internal virtual bool Destroyed => destroyed;

        static bool Gone(Object o)
        {
            return ReferenceEquals(o, null) || o.Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(a, b) || (Gone(a) && Gone(b));
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !Gone(o);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (Gone(obj))
            {
                return;
            }
            obj.destroyAt = Math.Min(obj.destroyAt, Host.gameTime + t);
            Host.doomed.Add(obj);
        }

        /// <summary>
        /// A Component passed here throws InvalidCastException in this stub; Unity keeps the
        /// component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }

        /// <summary>
        /// Only GameObjects can be copied here, a Component throws InvalidCastException, the copy
        /// keeps the source's name and its behaviours wait for the next frame for Awake; Unity also
        /// clones components, appends "(Clone)" and calls Awake during Instantiate.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)Host.Copy((GameObject)(Object)original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Host.Copy((GameObject)(Object)original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)(Object)copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
            Host.all.Add(this);
        }

        public Transform transform { get; internal set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);

        /// <summary>Destroyed, due for destruction, or under an object that is.</summary>
        internal bool Marked => destroyed || Host.Due(destroyAt) || (transform.parentT != null && transform.parentT.gameObject.Marked);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() where T : Component
        {
            return components.OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Awake waits for the next Host.Frame; Unity calls Awake inside AddComponent when the
        /// object is active.
        /// </summary>
        Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public static GameObject Find(string name)
        {
            // An object given to Destroy with no delay is not found here even in the same frame;
            // Unity still finds it until the end of the frame.
            return Host.all.FirstOrDefault(g => g.name == name && g.activeInHierarchy && !g.Marked);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        /// <summary>
        /// Destroy on a component sets only the component's own flag, which this property ignores,
        /// so the component stays attached and updated; Unity removes it.
        /// </summary>
        internal override bool Destroyed => gameObject.Destroyed;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component CopyFor(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            // Only parents' positions are added; parent rotation and scale do not apply, unlike
            // Unity.
            get => parentT == null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT == null ? value : value - parentT.position;
        }

        public Transform parent
        {
            get => parentT;
            set => SetParent(value);
        }

        public Vector3 right => rotation * new Vector3(1f, 0f, 0f);
        public int childCount => children.Count;

        public void SetParent(Transform newParent)
        {
            var world = position;
            parentT?.children.Remove(this);
            parentT = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        internal override Component CopyFor(GameObject owner)
        {
            var copy = (Transform)base.CopyFor(owner);
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform { }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine)
        {
            Host.StartRoutine(this, routine);
        }

        internal override Component CopyFor(GameObject owner)
        {
            var copy = (MonoBehaviour)base.CopyFor(owner);
            copy.awoken = copy.started = false;
            return copy;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public struct Vector2
    {
        public float x, y;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0f, 1f, 0f);
        internal float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1f };

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v + 2w(u x v) + 2u x (u x v), with u the vector part.
            var u = new Vector3(q.x, q.y, q.z);
            var t = Cross(u, v) * 2f;
            return v + t * q.w + Cross(u, t);
        }

        static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            // A zero direction gives NaN components here; Unity's normalization gives a zero
            // vector.
            this.direction = direction * (1f / direction.magnitude);
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    /// <summary>A box the size of its object's localScale around its position.</summary>
    public class Collider : Component { }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = ~0)
        {
            hitInfo = default;
            var nearest = double.PositiveInfinity;
            foreach (var g in Host.all.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0))
            {
                var collider = g.GetComponent<Collider>();
                // The box follows only the object's own localScale and position, with no parent
                // scale or rotation, unlike Unity colliders.
                var enter = collider == null ? double.NaN : Enter(ray, g.transform.position, g.transform.localScale);
                if (enter > 0 && enter <= maxDistance && enter < nearest)
                {
                    nearest = enter;
                    hitInfo.collider = collider;
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Where the ray enters the box; NaN when it misses it or starts inside or on it.</summary>
        static double Enter(Ray ray, Vector3 center, Vector3 size)
        {
            double[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            double[] c = { center.x, center.y, center.z }, h = { Math.Abs(size.x) / 2.0, Math.Abs(size.y) / 2.0, Math.Abs(size.z) / 2.0 };
            double enter = double.NegativeInfinity, exit = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                double min = c[i] - h[i], max = c[i] + h[i];
                if (d[i] == 0)
                {
                    if (o[i] <= min || o[i] >= max)
                    {
                        return double.NaN;
                    }
                    continue;
                }
                double t1 = (min - o[i]) / d[i], t2 = (max - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter < exit ? enter : double.NaN;
        }
    }

    public class Rigidbody : Component
    {
        public float maxAngularVelocity = 7f;
        public Vector3 angularVelocity;

        /// <summary>
        /// The mode is ignored and the turned torque is added to angularVelocity at once, and
        /// nothing ever rotates the transform; Unity applies torque in the next physics step and
        /// rotates the body.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity = angularVelocity + transform.rotation * torque * (float)Host.FrameTime;
            if (angularVelocity.magnitude > maxAngularVelocity)
            {
                angularVelocity = angularVelocity * (maxAngularVelocity / angularVelocity.magnitude);
            }
        }
    }

    public class Shader : Object
    {
        internal static readonly List<string> properties = new List<string>();

        public static Shader Find(string name)
        {
            return Host.shaders.TryGetValue(name, out var shader) ? shader : null;
        }

        public static int PropertyToID(string name)
        {
            if (!properties.Contains(name))
            {
                properties.Add(name);
            }
            return properties.IndexOf(name);
        }
    }

    public class Material : Object
    {
        /// <summary>The floats set on it, by property name, for the host to read.</summary>
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// The shader argument is dropped; in Unity the material renders with it.
        /// </summary>
        public Material(Shader shader)
        {
        }

        public void SetFloat(int nameID, float value)
        {
            // Only IDs from this stub's PropertyToID work; any other throws
            // ArgumentOutOfRangeException, which Unity's SetFloat does not.
            floats[Shader.properties[nameID]] = value;
        }
    }

    public class Mesh : Object
    {
        public Bounds bounds = new Bounds { extents = new Vector3(.5f, .5f, .5f) };
    }

    public struct Bounds
    {
        public Vector3 extents;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh { name = "Cube" };
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        /// <summary>Prints the clip that a player hears; nothing at volume 0.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (volume > 0)
            {
                Console.WriteLine("sound: " + clip.name);
            }
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        /// <summary>
        /// Advances by exactly 0.02 per Host.Frame rather than with the wall clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)Host.realTime;
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Host.Held(key, false);
        public static bool GetKeyDown(KeyCode key) => Host.Held(key, true);
    }

    public static class Mathf
    {
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Draws nothing; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public static class Application
    {
        /// <summary>There is no browser here: the URL is printed.</summary>
        public static void OpenURL(string url) => Console.WriteLine("open URL: " + url);
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        internal static string file;

        public static int GetInt(string key) => values.TryGetValue(key, out var value) ? value : 0;

        /// <summary>
        /// Writes the whole file on every call; Unity writes to disk only on PlayerPrefs.Save or
        /// when the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            values[key] = value;
            if (file != null)
            {
                File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
            }
        }
    }
}
