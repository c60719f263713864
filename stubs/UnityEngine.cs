// Stand-in for the engine (UnityEngine, UnityEngine.Video): not the real engine. A plain scene of
// objects, the frame loop that example/ drives, and the math, input, audio and storage the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal virtual bool Dead => this.destroyed;

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aGone = a is null || a.Dead, bGone = b is null || b.Dead;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (t > 0f)
            {
                Engine.later.Add((Time.time + t, obj));
            }
            else
            {
                // With no delay the object goes at once, out of the scene list and its parent's
                // children. Unity holds actual destruction until after the current Update loop.
                Engine.Kill(obj);
            }
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Engine.Copy(original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.All<T>(true).FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            this.transform = this.AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => this.activeSelf && (this.transform.parent is null || this.transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)this.Add(new T());
        }

        internal Component Add(Component c)
        {
            c.gameObject = this;
            this.components.Add(c);
            if (c is MonoBehaviour b)
            {
                b.order = ++Engine.stamp;
                Engine.behaviours.Add(b);
            }
            return c;
        }

        public void SetActive(bool value)
        {
            this.activeSelf = value;
            // Behaviours start in the order their objects became active.
            foreach (MonoBehaviour b in value ? this.GetComponentsInChildren<MonoBehaviour>() : new MonoBehaviour[0])
            {
                b.order = ++Engine.stamp;
            }
        }

        public T GetComponent<T>()
        {
            return this.components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return this.components.OfType<T>().Concat(this.transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public static GameObject Find(string name)
        {
            // Only an object's own name is matched here. In Unity, a name containing slashes is
            // read as a path through the hierarchy.
            return Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that nothing uses gives an empty array here, unlike Unity, which throws for a
            // tag that is not defined.
            return Engine.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => this.gameObject.transform;
        internal override bool Dead => this.destroyed || this.gameObject.Dead;

        public T GetComponent<T>()
        {
            return this.gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return this.gameObject.GetComponentsInChildren<T>();
        }

        internal Component Clone()
        {
            return (Component)this.MemberwiseClone();
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        // The local place stays, as with the engine's SetParent(parent, false).
        public Transform parent
        {
            get => this.parentTransform;
            set
            {
                this.parentTransform?.children.Remove(this);
                this.parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => this.parent is null ? this.localPosition : this.parent.position + this.parent.rotation * this.localPosition;
            set => this.localPosition = this.parent is null ? value : Quaternion.Inverse(this.parent.rotation) * (value - this.parent.position);
        }

        public Quaternion rotation
        {
            get => this.parent is null ? this.localRotation : this.parent.rotation * this.localRotation;
            set => this.localRotation = this.parent is null ? value : Quaternion.Inverse(this.parent.rotation) * value;
        }

        public Transform GetChild(int index)
        {
            return this.children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return this.children.ToList().GetEnumerator();
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            this.localRotation = this.localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool Runs => this.enabled && !this.Dead && this.gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal long order;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            if (c.Step())
            {
                Engine.coroutines.Add(c);
            }
            return c;
        }

        // The engine's messages (Start, Update, OnApplicationPause...) go to the script's own method.
        internal void Send(string message, params object[] args)
        {
            this.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        int frame = -1;

        // One step a frame; false once the routine has ended.
        internal bool Step()
        {
            object wait = this.routine.Current;
            // Any other yielded object, such as a Coroutine, lets the routine go on at its next
            // step. Unity waits for a yielded Coroutine to finish.
            if ((wait is WaitUntil u && !u.predicate()) || (wait is WaitForSeconds s && Time.time < s.end) || (wait is null && this.frame == Time.frameCount))
            {
                return true;
            }
            this.frame = Time.frameCount;
            return this.routine.MoveNext();
        }
    }

    public class WaitUntil
    {
        internal Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public class WaitForSeconds
    {
        internal float end;

        public WaitForSeconds(float seconds)
        {
            this.end = Time.time + seconds;
        }
    }

    // The engine's part that example/ drives: the scene's objects and one frame at a time.
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(float time, Object obj)> later = new List<(float, Object)>();
        internal static long stamp;
        static bool away;

        public static void Reset()
        {
            objects.ToList().ForEach(Kill);
            behaviours.Clear();
            coroutines.Clear();
            later.Clear();
            Time.time = 0f;
            Time.frameCount = 0;
            PlayerPrefs.prefs = null;
            Input.gyro.attitude = Quaternion.identity;
            TouchScreenKeyboard.active = null;
            Input.pressed = Input.down = KeyCode.None;
            away = false;
        }

        public static void Frame(float deltaTime)
        {
            // An app in the background gets no frames.
            if (away)
            {
                return;
            }
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.down = Input.pressed;
            Input.pressed = KeyCode.None;
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started && b.Runs).OrderBy(b => b.order).ToList())
            {
                if (!b.started && b.Runs)
                {
                    b.started = true;
                    // Start and Update are sent here, and SetAway sends the pause and focus
                    // messages. Awake, OnEnable and OnDisable are never sent, whereas Unity calls
                    // them as scripts are added or enabled.
                    b.Send("Start");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToList().Where(b => b.started && b.Runs))
            {
                b.Send("Update");
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.Dead || !c.Step())
                {
                    coroutines.Remove(c);
                }
            }
            foreach ((float time, Object obj) d in later.Where(d => d.time <= Time.time).ToList())
            {
                later.Remove(d);
                Kill(d.obj);
            }
            behaviours.RemoveAll(b => b.Dead);
        }

        // The app goes to the background (true) or comes back, and its behaviours are told so.
        public static void SetAway(bool value)
        {
            away = value;
            foreach (MonoBehaviour b in behaviours.Where(b => b.Runs).ToList())
            {
                b.Send("OnApplicationPause", value);
                b.Send("OnApplicationFocus", !value);
            }
        }

        // A prefab is an asset, not a scene object: it is never found, started or updated.
        public static void MakePrefab(GameObject prefab)
        {
            foreach (Transform t in prefab.GetComponentsInChildren<Transform>())
            {
                objects.Remove(t.gameObject);
                behaviours.RemoveAll(b => b.gameObject == t.gameObject);
            }
        }

        internal static IEnumerable<T> All<T>(bool activeOnly)
        {
            return objects.Where(g => !g.Dead && (!activeOnly || g.activeInHierarchy)).SelectMany(g => g.components.OfType<T>());
        }

        internal static void Kill(Object obj)
        {
            if (obj is GameObject g && !g.destroyed)
            {
                foreach (Transform child in g.transform)
                {
                    Kill(child.gameObject);
                }
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        internal static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name + (parent is null ? "(Clone)" : "")) { tag = original.tag };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                copy.Add(c.Clone());
            }
            foreach (Transform child in original.transform)
            {
                Copy(child.gameObject, copy.transform);
            }
            copy.SetActive(original.activeSelf);
            return copy;
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => MathF.Sqrt(this.x * this.x + this.y * this.y + this.z * this.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                                  a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                                  a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                                  a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float half = angle * Mathf.Deg2Rad / 2f, s = MathF.Sin(half) / axis.magnitude;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
        }

        // The engine's order: z first, then x, then y.
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, new Vector3(0, 0, 1));
        }

        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            Vector3 c = Vector3.Cross(from, to);
            Quaternion q = new Quaternion(c.x, c.y, c.z, from.magnitude * to.magnitude + Vector3.Dot(from, to));
            float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public Vector3 eulerAngles
        {
            get
            {
                float ex = MathF.Asin(Math.Clamp(2f * (this.w * this.x - this.y * this.z), -1f, 1f));
                float ey = MathF.Atan2(2f * (this.w * this.y + this.x * this.z), 1f - 2f * (this.x * this.x + this.y * this.y));
                float ez = MathF.Atan2(2f * (this.w * this.z + this.x * this.y), 1f - 2f * (this.x * this.x + this.z * this.z));
                return new Vector3(Mathf.Repeat(ex * Mathf.Rad2Deg, 360f), Mathf.Repeat(ey * Mathf.Rad2Deg, 360f), Mathf.Repeat(ez * Mathf.Rad2Deg, 360f));
            }
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Round(float f) => MathF.Round(f);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Clamp01(float f) => Math.Clamp(f, 0f, 1f);
        public static float Repeat(float t, float length) => t - MathF.Floor(t / length) * length;

        public static float DeltaAngle(float current, float target)
        {
            float d = Repeat(target - current, 360f);
            return d > 180f ? d - 360f : d;
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
        /// <summary>
        /// The float range never returns max here, unlike Unity, whose float Random.Range includes
        /// it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public class Gyroscope
    {
        public bool enabled;
        // What the start sets as the head's attitude.
        public Quaternion attitude;
    }

    public static class Input
    {
        public static Gyroscope gyro = new Gyroscope();
        internal static KeyCode pressed, down;

        // The key reads as down for the next frame.
        public static void Press(KeyCode key)
        {
            pressed = key;
        }

        public static bool GetKeyDown(KeyCode key) => down == key;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// The value is only stored here. In Unity, setting it changes when the device's screen may
        /// dim.
        /// </summary>
        public static int sleepTimeout;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Messages go to System.Diagnostics trace listeners, not to Unity's console or player
            // log.
            System.Diagnostics.Trace.WriteLine(message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// This is a settable field, which the start assigns. In Unity, persistentDataPath is a
        /// read-only property.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "falling-blocks");
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, string> Prefs => prefs ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value.ToString();
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static void DeleteKey(string key) => Prefs.Remove(key);

        /// <summary>
        /// Values reach the file only through Save here. Unity also writes them when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            // Only .txt files in a Resources folder beside the program load, each as a TextAsset.
            // Unity loads any asset type from its Resources folders.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }

        // Inactive scene objects too, but no prefab.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.All<T>(false).ToArray();
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Camera : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
    }

    // No sound device here: it keeps the state a player would hear.
    public class AudioSource : Behaviour
    {
        public bool mute;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        public void Play() => (this.isPlaying, this.isPaused) = (true, false);
        public void Stop() => (this.isPlaying, this.isPaused) = (false, false);
        public void Pause() => (this.isPlaying, this.isPaused) = (false, this.isPlaying || this.isPaused);
        public void UnPause() => (this.isPlaying, this.isPaused) = (this.isPlaying || this.isPaused, false);
    }

    public class TouchScreenKeyboard
    {
        public enum Status
        {
            Visible,
            Done,
            Canceled
        }

        // The keyboard on screen, which the start fills with what the player types.
        public static TouchScreenKeyboard active;
        public string text;
        public Status status;

        public static bool visible => active != null && active.status == Status.Visible;

        public static TouchScreenKeyboard Open(string text)
        {
            return active = new TouchScreenKeyboard { text = text };
        }
    }
}

namespace UnityEngine.Video
{
    // Plays a blank clip from its first frame once its object is active, a frame each engine frame.
    public class VideoPlayer : MonoBehaviour
    {
        public long frame = -1;
        public ulong frameCount;
        public bool isPlaying => this.frame >= 0 && this.frame < (long)this.frameCount;

        /// <summary>
        /// The clip advances one frame per engine frame whatever deltaTime is, whereas a Unity
        /// VideoPlayer keeps to the clip's frame rate over time.
        /// </summary>
        void Update()
        {
            if (this.frame < (long)this.frameCount)
            {
                this.frame++;
            }
        }
    }
}
