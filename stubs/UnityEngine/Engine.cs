// Stand-in for the Unity engine's core, which can't be had here: objects and components, the frame loop
// (Awake, Start, Update, coroutines, destroys at the end of the frame) and scenes that the player builds
// in code and registers by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static string sceneName;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<GameObject> doomed = new HashSet<GameObject>();
        internal static readonly List<Action> endOfFrame = new List<Action>();
        static string nextScene;
        static AsyncOperation loading;

        // Starts the game afresh: the methods marked to run before the first scene, then that scene.
        public static void Start(string scene)
        {
            objects.Clear();
            coroutines.Clear();
            doomed.Clear();
            endOfFrame.Clear();
            loading = null;
            Time.timeScale = 1f;
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            foreach (var method in typeof(Engine).Assembly.GetTypes().SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                if (method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == RuntimeInitializeLoadType.BeforeSceneLoad)
                {
                    method.Invoke(null, null);
                }
            }
            Switch(scene);
        }

        public static void Frame()
        {
            Time.frameCount++;
            foreach (var behaviour in Live())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (var behaviour in Live())
            {
                Send(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutine.Step())
                {
                    coroutines.Remove(coroutine);
                }
            }

            foreach (var action in endOfFrame.ToList())
            {
                action();
            }
            endOfFrame.Clear();
            foreach (var gameObject in doomed)
            {
                Remove(gameObject);
            }
            doomed.Clear();
            if (loading != null && loading.progress < 0.9f)
            {
                // Progress rises by a fixed 0.1 each frame up to 0.9 before the switch, rather
                // than following real loading work as in Unity.
                loading.progress = Math.Min(0.9f, loading.progress + 0.1f);
            }
            else if (nextScene != null)
            {
                var operation = loading;
                loading = null;
                Switch(nextScene);
                if (operation != null)
                {
                    operation.isDone = true;
                }
            }
        }

        static List<MonoBehaviour> Live()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        // Calls a script's message (Awake, Start, OnTriggerEnter ...) as the engine does; what it throws is logged.
        public static object Send(object target, string message, params object[] args)
        {
            var method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                return method?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // Runs a coroutine up to its first yield now, and the rest on later frames while its owner is active.
        public static Coroutine Run(IEnumerator routine, MonoBehaviour owner = null)
        {
            var coroutine = new Coroutine { routine = routine, owner = owner, frame = Time.frameCount };
            if (coroutine.Advance())
            {
                coroutines.Add(coroutine);
            }
            return coroutine;
        }

        internal static void Awake()
        {
            // Unlike Unity, which calls Awake only on active objects, this wakes every behaviour
            // not yet woken, including those on inactive objects.
            foreach (var behaviour in objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
            }
        }

        internal static void Load(string scene, AsyncOperation operation)
        {
            nextScene = scene;
            loading = operation;
        }

        internal static void Destroy(GameObject gameObject)
        {
            doomed.Add(gameObject);
        }

        static void Remove(GameObject gameObject)
        {
            gameObject.SetActive(false);
            objects.Remove(gameObject);
            gameObject.transform.SetParent(null);
            foreach (var child in gameObject.transform.children.ToList())
            {
                Remove(child.gameObject);
            }
        }

        // Destroys all but the objects kept with DontDestroyOnLoad, then builds the scene and wakes it.
        static void Switch(string scene)
        {
            nextScene = null;
            foreach (var root in objects.Where(o => o.transform.parent == null && !o.keep).ToList())
            {
                Remove(root);
            }
            sceneName = scene;
            scenes[scene]();
            Awake();
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal int frame;
        float wait;

        internal bool Step()
        {
            if (owner != null && !owner.gameObject.activeInHierarchy)
            {
                return false;
            }
            if (frame == Time.frameCount)
            {
                return true;
            }
            wait -= Time.deltaTime;
            return wait > 0f || Advance();
        }

        internal bool Advance()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    return false;
                }
                wait = routine.Current is WaitForSeconds delay ? delay.seconds : 0f;
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
    }

    public class Object
    {
        public virtual string name { get; set; }

        public static void Destroy(Object obj)
        {
            // Only a GameObject is accepted: a component throws InvalidCastException here, whereas
            // Unity's Destroy removes just that component.
            Engine.Destroy((GameObject)obj);
        }

        /// <summary>
        /// A component throws InvalidCastException here, whereas Unity accepts one and keeps its
        /// GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).keep = true;
        }

        // A deep copy of the object tree with its components, named "<name>(Clone)", woken at once.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            var copy = Copy(((GameObject)original).transform, null, copies);
            // The rotation argument is ignored, since this Quaternion holds no data, while Unity
            // applies it.
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            foreach (var pair in copies.Where(p => p.Key is MonoBehaviour))
            {
                // Unity copies only serialized fields. This copies every instance field of value,
                // string or Object type, private ones too, and leaves other reference fields such
                // as lists and arrays at the copy's defaults.
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var value = field.GetValue(pair.Key);
                    if (value is Object reference && copies.ContainsKey(reference))
                    {
                        value = copies[reference];
                    }
                    else if (value != null && !(value is string) && !(value is Object) && !value.GetType().IsValueType)
                    {
                        continue;
                    }
                    field.SetValue(pair.Value, value);
                }
            }
            Engine.Awake();
            return copy;
        }

        static GameObject Copy(Transform source, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name);
            copy.SetActive(source.gameObject.activeSelf);
            copy.tag = source.gameObject.tag;
            copy.transform.SetParent(parent);
            copy.transform.position = source.position;
            copy.transform.localScale = source.localScale;
            copies[source.gameObject] = copy;
            copies[source] = copy.transform;
            foreach (var component in source.gameObject.components.Where(c => !(c is Transform)))
            {
                copies[component] = copy.AddComponent(component.GetType());
            }
            foreach (Transform child in source)
            {
                Copy(child, copy.transform, copies);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Unity runs Awake during AddComponent on an active object; here Awake waits for
        /// Engine.Awake.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(string methodName)
        {
            return Engine.Run((IEnumerator)Engine.Send(this, methodName), this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// A plain field: unlike Unity's world position, moving a parent does not move its
        /// children.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public Transform Find(string n)
        {
            var found = this;
            foreach (var part in n.Split('/'))
            {
                found = found?.children.FirstOrDefault(c => c.name == part);
            }
            return found;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }
}
