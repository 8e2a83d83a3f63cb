// Stand-in for the Unity engine's objects: GameObjects, components and their messages, activation,
// destruction, Instantiate with serialized fields copied and references remapped.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// As in the engine, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = a is null || a.destroyed;
            bool bIsNull = b is null || b.destroyed;
            return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is null) && !Engine.destroyQueue.Contains(obj))
                Engine.destroyQueue.Add(obj);
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        /// <summary>
        /// Moves the object's root into the scene that loading a scene never unloads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component).gameObject;
            go.transform.root.gameObject.sceneValue = SceneManager.dontDestroyOnLoad;
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            var map = Clone(original, out var root);
            var source = OwnerOf(original).transform;
            if (instantiateInWorldSpace)
            {
                root.transform.position = source.position;
                root.transform.rotation = source.rotation;
            }
            root.transform.SetParent(parent, instantiateInWorldSpace);
            root.SetActive(source.gameObject.activeSelf);
            return (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var map = Clone(original, out var root);
            root.transform.SetParent(parent, false);
            root.transform.position = position;
            root.transform.rotation = rotation;
            root.SetActive(OwnerOf(original).activeSelf);
            return (T)map[original];
        }

        static GameObject OwnerOf(Object original) => original as GameObject ?? ((Component)original).gameObject;

        /// <summary>
        /// Clones the original's whole hierarchy, inactive until the caller places it, and copies the
        /// serialized fields of every component with references inside the hierarchy remapped.
        /// </summary>
        static Dictionary<Object, Object> Clone(Object original, out GameObject root)
        {
            var map = new Dictionary<Object, Object>();
            var source = OwnerOf(original);
            root = CloneObjects(source, map);
            root.SetActive(false);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component component)
                    CopySerializedFields(component, (Component)pair.Value, map);
            return map;
        }

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            clone.activeValue = source.activeSelf;
            map[source] = clone;
            foreach (var component in source.components)
            {
                if (component is Transform transform)
                    map[transform] = clone.ReplaceTransform(transform.GetType());
                else
                    map[component] = clone.Attach(component.GetType(), false);
            }
            foreach (Transform child in source.transform)
                CloneObjects(child.gameObject, map).transform.SetParent(clone.transform, false);
            return clone;
        }

        static void CopySerializedFields(Component source, Component clone, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(source.GetType()))
            {
                // Unlike the engine, whose Instantiate serializes each component and builds the
                // clone from that copy, this stub assigns the value itself. A list, a serializable
                // class instance or an array of plain values is therefore shared between original
                // and clone. References are remapped into the clone only for a field that holds an
                // Object directly or for an element of an Object[]; Objects inside lists or nested
                // serializable classes still point into the original hierarchy.
                var value = field.GetValue(source);
                if (value is Object obj && map.TryGetValue(obj, out var mapped))
                    value = mapped;
                else if (value is Object[] array)
                {
                    var copy = (Object[])array.Clone();
                    for (int i = 0; i < copy.Length; i++)
                        if (!(copy[i] is null) && map.TryGetValue(copy[i], out var element))
                            copy[i] = element;
                    value = copy;
                }
                field.SetValue(clone, value);
            }
        }

        /// <summary>
        /// Public and [SerializeField] instance fields, base classes included; delegates are not
        /// serialized.
        /// </summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Readonly instance fields and fields of any type pass this filter. The engine
            // serializes neither readonly fields nor types it cannot serialize, such as
            // dictionaries, so Instantiate here copies values the engine would leave at their
            // defaults.
            for (var t = type; t != typeof(Object); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                        && !field.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                        yield return field;
        }

        /// <summary>
        /// As the engine's serializer does for a new component: a null string, array, list or
        /// serializable class field gets an empty value.
        /// </summary>
        internal static void FillSerializedDefaults(object target)
        {
            var type = target.GetType();
            // For a nested serializable object this takes only public fields, so a private
            // [SerializeField] field inside it stays null. The engine would fill that field too.
            var fields = target is Object ? SerializedFields(type) : type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            foreach (var field in fields)
            {
                var fieldType = field.FieldType;
                if (field.GetValue(target) != null || typeof(Object).IsAssignableFrom(fieldType))
                    continue;
                object value = null;
                if (fieldType == typeof(string))
                    value = string.Empty;
                else if (fieldType.IsArray)
                    value = Array.CreateInstance(fieldType.GetElementType(), 0);
                else if (fieldType.IsClass && !fieldType.IsAbstract && fieldType.IsDefined(typeof(SerializableAttribute), false) && fieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    value = Activator.CreateInstance(fieldType);
                    // Unlike the engine, which stops at its serialization depth limit with a
                    // warning, this recursion has no limit. A serializable class with a null field
                    // of its own type keeps creating instances until the stack overflows.
                    FillSerializedDefaults(value);
                }
                if (value != null)
                    field.SetValue(target, value);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeValue = true;
        internal Scene sceneValue = SceneManager.GetActiveScene();

        public Transform transform { get; internal set; }
        public bool activeSelf => activeValue;
        public bool activeInHierarchy => activeValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => transform.root.gameObject.sceneValue;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(typeof(Transform), false);
            Engine.gameObjects.Add(this);
        }

        /// <summary>
        /// A Transform type among the components (RectTransform) takes the place of the Transform.
        /// </summary>
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
            {
                if (typeof(Transform).IsAssignableFrom(type))
                    ReplaceTransform(type);
                else
                    AddComponent(type);
            }
        }

        internal Transform ReplaceTransform(Type type)
        {
            components.Remove(transform);
            return transform = (Transform)Attach(type, false);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => Attach(type, true);

        internal Component Attach(Type type, bool sendMessages)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            FillSerializedDefaults(component);
            components.Add(component);
            if (sendMessages && activeInHierarchy && component is Behaviour behaviour)
                behaviour.Activate();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
                if (component is T found)
                    return found;
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            var found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : default;
        }

        /// <summary>
        /// This object first, then its children depth first; inactive ones only when asked.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectComponents(found, includeInactive);
            return found.ToArray();
        }

        void CollectComponents<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (var component in components)
                if (component is T match)
                    found.Add(match);
            foreach (Transform child in transform)
                child.gameObject.CollectComponents(found, includeInactive);
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeValue = value;
            if (wasActive != activeInHierarchy)
                Propagate(activeInHierarchy);
        }

        /// <summary>
        /// Sends Awake and OnEnable, or OnDisable, through the hierarchy; a message may change the
        /// activation of what comes after it.
        /// </summary>
        internal void Propagate(bool active)
        {
            foreach (var component in components.ToArray())
            {
                if (activeInHierarchy != active)
                    return;
                if (component is Behaviour behaviour)
                {
                    if (active)
                        behaviour.Activate();
                    else
                        behaviour.Deactivate();
                }
            }
            foreach (Transform child in transform)
                if (child.gameObject.activeSelf)
                    child.gameObject.Propagate(active);
        }

        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            SetActive(false);
            foreach (var component in components.ToArray())
                component.DestroyNow();
            foreach (Transform child in transform)
                child.gameObject.DestroyNow();
            transform.SetParent(null, false);
            Engine.gameObjects.Remove(this);
            base.DestroyNow();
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

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            if (this is Behaviour behaviour)
            {
                behaviour.Deactivate();
                if (behaviour.awoken)
                    Engine.SendMessage(this, "OnDestroy");
            }
            gameObject.components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool enabledValue = true;
        internal bool awoken;
        bool running;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                enabledValue = value;
                if (value && gameObject.activeInHierarchy)
                    Activate();
                else if (!value)
                    Deactivate();
            }
        }

        public bool isActiveAndEnabled => running;

        /// <summary>
        /// Awake once, then OnEnable if enabled and not yet running.
        /// </summary>
        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Engine.SendMessage(this, "Awake");
            }
            if (enabledValue && !running && gameObject.activeInHierarchy)
            {
                running = true;
                Engine.SendMessage(this, "OnEnable");
            }
        }

        internal virtual void Deactivate()
        {
            if (!running)
                return;
            running = false;
            Engine.SendMessage(this, "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Runs to the first yield at once; an inactive object logs an error and starts nothing.
        /// </summary>
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!", this);
                return null;
            }
            var coroutine = new Coroutine(routine, this);
            coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        internal void StepCoroutines()
        {
            foreach (var coroutine in coroutines.ToArray())
                if (coroutine.IsReady())
                    coroutine.Advance();
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>
        /// Deactivating the GameObject stops every coroutine; disabling the component alone does not.
        /// </summary>
        internal override void Deactivate()
        {
            base.Deactivate();
            if (!gameObject.activeInHierarchy || destroyed)
            {
                foreach (var coroutine in coroutines)
                    coroutine.done = true;
                coroutines.Clear();
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>
    /// A stack of enumerators: a yielded IEnumerator runs nested and the outer one resumes once it ends.
    /// </summary>
    public sealed class Coroutine
    {
        readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
        readonly MonoBehaviour owner;
        object waitingOn;
        float resumeTime;
        int lastFrame = -1;
        internal bool done;

        internal Coroutine(System.Collections.IEnumerator routine, MonoBehaviour owner)
        {
            stack.Push(routine);
            this.owner = owner;
        }

        internal bool IsReady()
        {
            if (done || lastFrame == Engine.frameCount)
                return false;
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= resumeTime;
                case AsyncOperation operation: return operation.isDone;
                case Coroutine coroutine: return coroutine.done;
                default: return true;
            }
        }

        internal void Advance()
        {
            lastFrame = Engine.frameCount;
            while (!done)
            {
                bool moved;
                try
                {
                    moved = stack.Peek().MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception, owner);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                waitingOn = stack.Peek().Current;
                if (waitingOn is System.Collections.IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (waitingOn is WaitForSeconds wait)
                    resumeTime = Time.time + wait.seconds;
                return;
            }
        }
    }
}
