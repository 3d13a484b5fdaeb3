// Stand-in for the Unity engine: scene objects, components, coroutines and the frame loop that
// Unity itself runs. It draws nothing; it only lets the game's scripts run outside the editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// The copy gets Awake and Start only at the next Frame here, whereas Unity runs Awake
        /// inside Instantiate for an active object.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => original.Copy(null);

        public static GameObject Instantiate(GameObject original, Transform parent) => original.Copy(parent);

        /// <summary>
        /// Destroy takes effect at once here, whereas Unity delays it until after the current
        /// frame's update loop.
        /// </summary>
        public static void Destroy(GameObject obj) => obj.Remove();

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        static bool Alive(Object o) => o is not null && !o.destroyed;
    }
#pragma warning restore CS0660, CS0661

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// SetActive only flips the flag here; Unity also calls OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        Component Attach(Component component)
        {
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            Engine.added.Add(component);
            return component;
        }

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            copy.transform.position = transform.position;
            copy.transform.parent = parent;
            foreach (var component in components.Where(c => !(c is Transform)))
                copy.Attach(component.Clone());
            foreach (var child in transform.children.ToList())
                child.gameObject.Copy(copy.transform);
            return copy;
        }

        internal void Remove()
        {
            foreach (var child in transform.children.ToList())
                child.gameObject.Remove();
            transform.parent = null;
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => transform.Tree().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 position { get; set; }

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

        public Transform GetChild(int index) => children[index];

        internal IEnumerable<Transform> Tree() => children.SelectMany(c => c.Tree()).Prepend(this);
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    /// <summary>
    /// The engine's player loop and scene list, run by the host (the example or the tests).
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static List<Component> added = new List<Component>();
        static readonly List<Component> started = new List<Component>();
        static List<(MonoBehaviour owner, IEnumerator routine)> waiting = new List<(MonoBehaviour, IEnumerator)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string sceneToLoad;

        public static string scene { get; private set; }
        public static IReadOnlyList<GameObject> Objects => objects;

        public static void Register(string name, Action build) => scenes[name] = build;

        /// <summary>
        /// Destroys every object of the current scene and builds the one registered under name.
        /// </summary>
        public static void Load(string name)
        {
            objects.ToList().ForEach(o => o.Remove());
            added.Clear();
            started.Clear();
            waiting.Clear();
            sceneToLoad = null;
            scene = name;
            scenes[name]();
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var fresh = added;
            added = new List<Component>();
            // Awake and Start run here even for components of inactive objects such as the
            // prefabs, whereas Unity waits until the object becomes active.
            fresh.ForEach(c => Call(c, "Awake"));
            fresh.ForEach(c => Call(c, "Start"));
            started.AddRange(fresh);
            started.RemoveAll(c => c.destroyed);
            foreach (var component in started.ToList())
                if (component.gameObject.activeInHierarchy)
                    Call(component, "Update");
            var resumed = waiting;
            waiting = new List<(MonoBehaviour, IEnumerator)>();
            foreach (var (owner, routine) in resumed)
                Step(owner, routine);
            foreach (var component in started.ToList())
                if (component.gameObject.activeInHierarchy)
                    Call(component, "LateUpdate");
            if (sceneToLoad != null)
                Load(sceneToLoad);
        }

        /// <summary>
        /// Runs a coroutine on until it waits for a predicate that does not hold yet, or ends.
        /// </summary>
        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.destroyed)
                return;
            try
            {
                if (routine.Current is WaitUntil wait && !wait.predicate())
                {
                    waiting.Add((owner, routine));
                    return;
                }
                while (routine.MoveNext())
                {
                    if (!(routine.Current is WaitUntil next) || !next.predicate())
                    {
                        waiting.Add((owner, routine));
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        static void Call(Component component, string name)
        {
            var type = component.GetType();
            if (!methods.TryGetValue((type, name), out var method))
                methods[(type, name)] = method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method == null || component.destroyed)
                return;
            try
            {
                method.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException);
            }
        }

        static void Log(Exception e) => Debug.Log($"{e.GetType().Name}: {e.Message} ({e.TargetSite?.DeclaringType?.Name}.{e.TargetSite?.Name})");
    }
}
