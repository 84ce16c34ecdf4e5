// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement,
// UnityEngine.SocialPlatforms): not the engine, only the members the scripts call, plus the host's
// part in Engine (register scenes, run frames). It runs the scripts' messages and invokes, moves
// bodies, hit-tests boxes, fires triggers and loads scenes. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null and counts as false, as in the engine.
        static Object Alive(Object o) { return o is null || o.destroyed ? null : o; }
        public static implicit operator bool(Object o) { return Alive(o) != null; }
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(Alive(a), Alive(b)); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            // Only GameObjects are destroyed here, at once and together with their components and
            // children; a component passed on its own is ignored, whereas Unity removes that
            // component and delays destruction until the end of the frame.
            if (!go) return;
            Engine.scene.Remove(go);
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) Destroy(child.gameObject);
        }

        /// <summary>
        /// Copies the original with its children, components and their field values into the scene.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Unity's Instantiate applies the rotation and remaps references to the original's own
            // components onto the copy; this copy ignores the rotation, and MemberwiseClone leaves
            // such reference fields pointing at the original's objects.
            GameObject copy = Copy(original);
            copy.transform.position = position;
            Engine.Enter(copy);
            return copy;
        }

        static GameObject Copy(GameObject original)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy.activeSelf = original.activeSelf;
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Skip(1))
            {
                Component k = (Component)c.MemberwiseClone();
                k.gameObject = copy;
                copy.components.Add(k);
            }
            foreach (Transform child in original.transform.children) Copy(child.gameObject).transform.parent = copy.transform;
            return copy;
        }

        public static void DontDestroyOnLoad(Object target) { Engine.kept.Add(target as GameObject); }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            foreach (Type t in components) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// No OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }
        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public static GameObject Find(string name)
        {
            // Matches whole names only; Unity also accepts a path with slashes.
            return Engine.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform Find(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Messages are found by name on the script's own class, private ones included.
        internal void Send(string method, params object[] args)
        {
            // A message written only on a base script is never sent, while Unity also finds
            // inherited ones.
            MethodInfo m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            m?.Invoke(this, args);
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.calls.Add(new Engine.Call { target = this, method = methodName, due = Engine.time + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName) { Engine.calls.RemoveAll(c => c.target == this && c.method == methodName); }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    /// <summary>
    /// A box of the given size centred on its transform.
    /// </summary>
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;

        internal bool Overlaps(Vector3 p, Vector2 extra)
        {
            return Math.Abs(p.x - transform.position.x) * 2 < size.x + extra.x && Math.Abs(p.y - transform.position.y) * 2 < size.y + extra.y;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Transform transform { get { return collider ? collider.transform : null; } }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Only the zero direction the scripts use: a point test against every box in the scene.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return new RaycastHit2D { collider = Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.Overlaps(origin, Vector2.zero)) };
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
        /// <summary>
        /// NextDouble stays below 1, so max is never returned, whereas Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        /// <summary>
        /// The keys the host holds down.
        /// </summary>
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// A blank placeholder: a name and no sound.
    /// </summary>
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public void Play() { Engine.played.Add(clip.name); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for this process, while Unity saves them between runs; an
        /// absent key gives 0, as in Unity.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static bool HasKey(string key) { return ints.ContainsKey(key); }
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static int GetInt(string key) { return ints.GetValueOrDefault(key); }
    }

    public static class Application
    {
        public static void Quit() { Engine.quit = true; }
    }

    /// <summary>
    /// Hands each call on to the active platform.
    /// </summary>
    public static class Social
    {
        public static ISocialPlatform Active;
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }

    /// <summary>
    /// The host's side of the engine: scenes, frames, invokes, bodies and triggers.
    /// </summary>
    public static class Engine
    {
        internal class Call
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float rate;
        }

        /// <summary>
        /// Builders by scene name; each builds its objects and returns the roots that go into the scene.
        /// </summary>
        public static readonly Dictionary<string, Func<GameObject[]>> scenes = new Dictionary<string, Func<GameObject[]>>();
        /// <summary>
        /// Clip names played since the host last cleared the list.
        /// </summary>
        public static readonly List<string> played = new List<string>();
        public static bool quit;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        internal static readonly List<Call> calls = new List<Call>();
        internal static double time;
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Load(string sceneName)
        {
            foreach (GameObject g in scene.Where(g => g.transform.parent == null && !kept.Contains(g)).ToList()) Object.Destroy(g);
            Enter(scenes[sceneName]());
        }

        /// <summary>
        /// Puts objects and their children into the scene, then runs their Awakes.
        /// </summary>
        internal static void Enter(params GameObject[] roots)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in roots) Collect(root, all);
            scene.AddRange(all);
            foreach (MonoBehaviour b in all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                if (b) b.Send("Awake");
        }

        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform child in g.transform.children) Collect(child.gameObject, all);
        }

        /// <summary>
        /// One frame: Starts due, Updates, due invokes, bodies moved, then new trigger overlaps.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
                if (b && !b.started) { b.started = true; b.Send("Start"); }
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
                if (b && b.started) b.Send("Update");
            calls.RemoveAll(c => !c.target);
            foreach (Call c in calls.Where(c => c.due <= time + 1e-6).ToList())
            {
                if (!calls.Contains(c)) continue;
                if (c.rate < 0) calls.Remove(c); else c.due += c.rate;
                if (c.target) c.target.Send(c.method);
            }
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                // Velocity is applied with no gravity, while a Unity Rigidbody2D falls under a
                // default gravity scale of 1.
                body.transform.position.x += body.velocity.x * deltaTime;
                body.transform.position.y += body.velocity.y * deltaTime;
            }
            Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            // Only the trigger's own scripts receive OnTriggerEnter2D, and no stay or exit message
            // is sent; Unity also messages the other collider's object.
            foreach (Collider2D trigger in colliders.Where(c => c.isTrigger))
                foreach (Collider2D other in colliders)
                    if (trigger && other && other != trigger && trigger.Overlaps(other.transform.position, other.size) && now.Add((trigger, other)) && !touching.Contains((trigger, other)))
                        foreach (MonoBehaviour b in trigger.gameObject.components.OfType<MonoBehaviour>()) b.Send("OnTriggerEnter2D", other);
            touching = now;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Destroys every scene object not kept by DontDestroyOnLoad, then builds the named scene.
        /// </summary>
        public static void LoadScene(string sceneName) { Engine.Load(sceneName); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }
}
