// Stand-in for the Unity engine's objects and player loop. Not Unity: only the members that the
// game's scripts call, plus Engine, this stand-in's own driver for the host (example/ and tests/).
// Positions are world positions: a parent does not carry its children along.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>A copy named "X(Clone)" with copies of the original's components.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // Only components are copied, as shallow member copies that share any referenced lists
            // or objects with the original; Unity copies the whole hierarchy, children included,
            // and gives the copy its own serialized values. Here Awake waits for the next Step,
            // while Unity calls it during Instantiate.
            foreach (var component in original.components.Skip(1))
            {
                var clone = component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return copy;
        }

        /// <summary>Takes effect at the end of the frame, or of the frame that is due after t seconds.</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            // Destroying a component does nothing in this stub, unlike Unity, which removes that
            // component from its object.
            if (obj is not GameObject target) return;
            if (t <= 0) Engine.doomed.Add(target);
            else Engine.Later(null, t, Engine.Once(() => Engine.doomed.Add(target)));
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab, destroyed;
        bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes; Unity also calls OnEnable or OnDisable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name) => Engine.Live().FirstOrDefault(o => o.name == name);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Live().FirstOrDefault(o => o.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public int childCount => children.Count;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time) => Engine.Later(this, time, Engine.Once(() => Engine.Send(this, methodName)));

        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Send(this, methodName));

        /// <summary>Runs to the first yield now; WaitForSeconds resumes it when due, anything else next frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(this, routine);
            return new Coroutine { routine = routine };
        }

        public void StopCoroutine(Coroutine coroutine) => Engine.Stop(coroutine.routine);
    }

    public static class Time
    {
        /// <summary>
        /// Every frame is a fixed 0.02 s here, unlike Unity, where deltaTime follows the real
        /// length of each frame.
        /// </summary>
        public static float deltaTime => Engine.FrameStep;
        public static float fixedDeltaTime => Engine.FrameStep;
        public static float time => (float)Engine.now;
    }

    /// <summary>
    /// The stand-in's own player loop. One Step is one frame of FrameStep seconds: Awake then Start of
    /// new behaviours, FixedUpdate, trigger messages, Update, due Invoke calls and coroutines, destroys,
    /// then a pending scene load.
    /// </summary>
    public static class Engine
    {
        public const float FrameStep = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> doomed = new HashSet<GameObject>();
        static readonly List<(MonoBehaviour owner, double due, IEnumerator routine)> timers = new();
        static HashSet<(Collider2D, Collider2D)> touching = new();
        static long frame;
        internal static double now => frame * (double)FrameStep;

        /// <summary>Makes an object that stays out of the scene, for Instantiate to copy.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

        public static void Run(float seconds)
        {
            for (int i = 0; i < System.Math.Round(seconds / FrameStep); i++) Step();
        }

        public static void Step()
        {
            Wake();
            var live = Live().ToList();
            foreach (var b in Behaviours(live).Where(Running)) Send(b, "FixedUpdate");
            Triggers();
            foreach (var b in Behaviours(live).Where(Running)) Send(b, "Update");
            foreach (var timer in timers.Where(t => t.due <= now + 1e-6).OrderBy(t => t.due).ToList())
            {
                timers.Remove(timer);
                // Coroutines of a deactivated object keep running here; Unity stops them when
                // their object is deactivated.
                if (timer.owner == null || !timer.owner.gameObject.destroyed) Resume(timer.owner, timer.routine);
            }
            while (doomed.Count > 0)
            {
                var target = doomed.First();
                doomed.Remove(target);
                if (target.destroyed) continue;
                target.destroyed = true;
                objects.Remove(target);
                target.transform.parent = null;
                foreach (var child in target.transform.children.ToList()) doomed.Add(child.gameObject);
            }
            Input.EndFrame();
            frame++;
            SceneManagement.SceneManager.FinishLoad();
        }

        /// <summary>Awake then Start, once, for the behaviours of active objects that have not started.</summary>
        internal static void Wake()
        {
            var fresh = Behaviours(Live()).Where(b => !b.started).ToList();
            foreach (var b in fresh) Send(b, "Awake");
            foreach (var b in fresh) { b.started = true; Send(b, "Start"); }
        }

        /// <summary>Every object of the scene that is active with its parents; prefabs and destroyed ones are out.</summary>
        internal static IEnumerable<GameObject> Live() => objects.Where(o => !o.prefab && !o.destroyed && o.activeInHierarchy);

        static bool Running(MonoBehaviour b) => b.enabled && b.started && b.gameObject.activeInHierarchy;

        static IEnumerable<MonoBehaviour> Behaviours(IEnumerable<GameObject> live) => live.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        internal static void Unload()
        {
            foreach (var o in objects) o.destroyed = true;
            objects.Clear();
            doomed.Clear();
            timers.Clear();
            touching.Clear();
        }

        internal static IEnumerator Once(System.Action action)
        {
            action();
            yield break;
        }

        internal static void Stop(IEnumerator routine) => timers.RemoveAll(t => t.routine == routine);

        internal static void Later(MonoBehaviour owner, double delay, IEnumerator routine) => timers.Add((owner, now + delay, routine));

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext()) Later(owner, routine.Current is WaitForSeconds wait ? wait.seconds : FrameStep, routine);
        }

        /// <summary>Calls a script's method by name, private or public, as the engine's messages do.</summary>
        internal static object Send(MonoBehaviour target, string method, params object[] args)
        {
            var info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return info?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, info.GetParameters().Length == 0 ? null : args, null);
        }

        /// <summary>OnTriggerEnter2D to both objects' behaviours when two colliders begin to overlap.</summary>
        static void Triggers()
        {
            var colliders = Live().SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var overlapping = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    // isTrigger and Rigidbody2D are ignored here, and only the start of an overlap
                    // is reported; Unity needs a trigger collider and a body on one side, and also
                    // sends Stay and Exit messages.
                    if (a.gameObject == b.gameObject || !Collider2D.Overlap(a, b)) continue;
                    overlapping.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    foreach (var s in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(s, "OnTriggerEnter2D", b);
                    foreach (var s in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(s, "OnTriggerEnter2D", a);
                }
            touching = overlapping;
        }
    }
}
