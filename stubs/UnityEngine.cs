// Stand-in for the Unity engine (UnityEngine). Unity is not rebuilt: this is a plain stand-in that
// lets the game's scripts run, with only the members that they, the example and the tests call.
// Objects and their hierarchy, components and their lifecycle called by name as Unity does,
// Invoke, Instantiate, Destroy, PlayerPrefs kept in a file, Resources, audio and particles that
// note what played, and the clock: a frame loop that the example advances.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        // Copies the object with its children and components; component fields that referred to
        // something inside the original refer to its copy.
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = original.Copy(map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (!(pair.Key is Component)) continue;
                foreach (var f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    var v = f.GetValue(pair.Key);
                    f.SetValue(pair.Value, v is Object o && map.TryGetValue(o, out var c) ? c : v);
                }
            }
            if (copy.activeSelf) copy.Walk(true);
            return copy;
        }

        /// <summary>
        /// Only a GameObject is destroyed here, and at once. A Component passed in is ignored,
        /// whereas Unity removes that component and destroys objects at the end of the frame.
        /// </summary>
        public static void Destroy(Object o, float t = 0f)
        {
            if (t > 0f) Engine.After(t, () => Destroy(o));
            else if (o && o is GameObject g) g.Kill();
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal GameObject parentObject;
        internal readonly List<GameObject> children = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal readonly List<IDisposable> disposables = new List<IDisposable>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (parentObject == null || parentObject.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            if (activeInHierarchy && c is MonoBehaviour m) m.Wake(true);
            return c;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            var was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Walk(!was);
        }

        internal void SetParent(GameObject p)
        {
            var was = activeInHierarchy;
            parentObject?.children.Remove(this);
            parentObject = p;
            p?.children.Add(this);
            if (was != activeInHierarchy) Walk(!was);
        }

        private void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        // Awake and OnEnable when the object becomes active in the hierarchy, OnDisable when it stops.
        internal void Walk(bool on)
        {
            foreach (var m in components.OfType<MonoBehaviour>().ToList()) m.Wake(on);
            foreach (var child in children.ToList())
                if (child.activeSelf) child.Walk(on);
        }

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            var g = new GameObject(name) {activeSelf = activeSelf};
            map[this] = g;
            map[transform] = g.transform;
            foreach (var c in components.Where(c => !(c is Transform)))
            {
                var k = (Component) Activator.CreateInstance(c.GetType());
                g.Attach(k);
                map[c] = k;
            }
            foreach (var child in children) child.Copy(map).SetParent(g);
            return g;
        }

        internal void Kill()
        {
            if (activeInHierarchy) Walk(false);
            Forget();
            SetParent(null);
        }

        internal void Forget()
        {
            destroyed = true;
            Engine.objects.Remove(this);
            foreach (var c in components) c.destroyed = true;
            foreach (var d in disposables) d.Dispose();
            foreach (var child in children) child.Forget();
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree(owner, includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();

        private static IEnumerable<GameObject> Tree(GameObject g, bool all) => all || g.activeInHierarchy
            ? new[] {g}.Concat(g.children.SelectMany(c => Tree(c, all)))
            : Enumerable.Empty<GameObject>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field here. Changing it calls no OnEnable or OnDisable, unlike Unity,
        /// though Wake still reads it.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        private bool awoken;

        public void Invoke(string methodName, float time) => Engine.After(time, () =>
        {
            if (this) Call(methodName);
        });

        internal void Wake(bool on)
        {
            if (on && !awoken)
            {
                awoken = true;
                Call("Awake");
                Engine.starting.Add(this);
            }
            if (enabled) Call(on ? "OnEnable" : "OnDisable");
        }

        internal void Call(string method)
        {
            var m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) ((Action) m.CreateDelegate(typeof(Action), this))();
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent => gameObject.parentObject?.transform;
        public int childCount => gameObject.children.Count;
        public Transform GetChild(int index) => gameObject.children[index].transform;
        public Transform Find(string n) => gameObject.children.FirstOrDefault(c => c.name == n)?.transform;
        public void SetParent(Transform p) => gameObject.SetParent(p?.gameObject);

        public Quaternion rotation
        {
            get => parent ? parent.rotation * Quaternion.Euler(localEulerAngles) : Quaternion.Euler(localEulerAngles);
            set => localEulerAngles = (parent ? Quaternion.Inverse(parent.rotation) * value : value).eulerAngles;
        }

        public Vector3 position
        {
            // Parent scale is ignored here, unlike Unity, whose position also applies each
            // parent's localScale.
            get => parent ? parent.position + parent.rotation * localPosition : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        private const float Deg = 180f / MathF.PI;

        // Unity's order: z, then x, then y.
        public static Quaternion Euler(Vector3 e) =>
            Axis(0, 1, 0, e.y) * Axis(1, 0, 0, e.x) * Axis(0, 0, 1, e.z);

        private static Quaternion Axis(float x, float y, float z, float degrees)
        {
            var s = MathF.Sin(degrees / Deg / 2);
            return new Quaternion(x * s, y * s, z * s, MathF.Cos(degrees / Deg / 2));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public Vector3 eulerAngles => new Vector3(
            Angle(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1f, 1f))),
            Angle(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
            Angle(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));

        private static float Angle(float radians) => (radians * Deg + 360f) % 360f;

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float) random.NextDouble() * (max - min);
    }

    public static class PlayerPrefs
    {
        private static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        private static Dictionary<string, string> prefs;

        private static Dictionary<string, string> Prefs => prefs ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        /// <summary>
        /// Every value is kept as a string, so GetInt reads any key that holds digits, and
        /// GetString returns an int key's digits. Unity keeps the types apart and returns the
        /// default instead.
        /// </summary>
        public static int GetInt(string key, int d = 0) => Prefs.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : d;
        public static string GetString(string key, string d = "") => Prefs.TryGetValue(key, out var v) ? v : d;
        public static void SetInt(string key, int value) => Prefs[key] = value.ToString();
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static void DeleteAll() => Prefs.Clear();
        public static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(Prefs));
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions {IncludeFields = true};
        /// <summary>
        /// System.Text.Json with fields included also writes and reads public properties, which
        /// Unity's JsonUtility leaves out.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static object FromJson(string json, Type type) => JsonSerializer.Deserialize(json, type, options);
    }

    // Finds the sprite of that name in the project's Resources folder, copied beside the program.
    public static class Resources
    {
        /// <summary>
        /// This only checks that the png exists, then returns an empty object named by the path
        /// with no image in it, or null if the file is missing.
        /// </summary>
        public static T Load<T>(string path) where T : Object, new() =>
            File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new T {name = path} : null;
    }

    public enum SystemLanguage
    {
        English,
        Russian
    }

    public static class Application
    {
        /// <summary>
        /// Only English and Russian exist here, and every other culture reads as English.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    // Nothing sounds or draws here: Play notes what played, Stop has nothing to stop.
    public class AudioSource : Behaviour
    {
        public void Play() => Engine.played.Add("sound " + name);

        public void Stop()
        {
        }
    }

    public class ParticleSystem : Component
    {
        public void Play() => Engine.played.Add("particle " + name + " at " + transform.position);

        public void Stop()
        {
        }
    }

    public enum ForceMode
    {
        Impulse
    }

    // A body of mass 1: an impulse changes its velocity; its spin is not shown, so a torque is dropped.
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// Velocity changes only through forces. There is no gravity or drag, and no step moves the
        /// body, so its position stays where it was placed.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
        }
    }

    // The clock and the frame loop: due Invokes and timers in time order, then tweens and polls.
    public static class Engine
    {
        public const float frame = 1f / 60f;
        public static HistoricalScheduler clock = new HistoricalScheduler();
        public static event Action update;
        public static readonly List<string> played = new List<string>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();

        public static IEnumerable<GameObject> roots => objects.Where(g => g.parentObject == null).ToList();

        internal static void After(float seconds, Action action) => clock.Schedule(TimeSpan.FromSeconds(seconds), action);

        public static void Run(float seconds)
        {
            var end = clock.Now + TimeSpan.FromSeconds(seconds);
            while (clock.Now < end)
            {
                foreach (var m in starting.Where(m => m.gameObject.activeInHierarchy).ToList())
                {
                    starting.Remove(m);
                    if (m) m.Call("Start");
                }
                var next = clock.Now + TimeSpan.FromSeconds(frame);
                clock.AdvanceTo(next < end ? next : end);
                update?.Invoke();
            }
        }

        // A new scene: the old one's objects, timers, tweens and polls are gone.
        public static void Reset()
        {
            foreach (var g in roots) g.Forget();
            starting.Clear();
            played.Clear();
            update = null;
            clock = new HistoricalScheduler();
        }

        // Unity's quit: OnDisable on what is active, PlayerPrefs saved.
        public static void Quit()
        {
            foreach (var g in roots)
                if (g.activeInHierarchy) g.Walk(false);
            PlayerPrefs.Save();
        }
    }
}
