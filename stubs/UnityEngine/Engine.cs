// Stand-in for the Unity engine's player loop, time, input, screen, random numbers and logging.
// The host (example/, tests/) plays the engine's part by calling Engine.Step once a frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Host side of the stand-in: holds every live GameObject and runs one frame per Step.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int frameCount;

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// As the engine's own: what async code posts back to it runs on the thread that steps the
        /// frames, within Step. The host sets it as the current context of that thread.
        /// </summary>
        public static readonly SynchronizationContext synchronizationContext = new FrameSynchronizationContext();

        /// <summary>
        /// Runs one frame: time, Update, coroutines, tweens, awaits and posted continuations, scene
        /// loads, destruction, input.
        /// </summary>
        public static void Step(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            foreach (var behaviour in LiveBehaviours())
                if (behaviour.isActiveAndEnabled)
                    SendMessage(behaviour, "Update");
            foreach (var behaviour in LiveBehaviours())
                if (behaviour is MonoBehaviour mono && mono.gameObject.activeInHierarchy)
                    mono.StepCoroutines();
            DG.Tweening.DOTween.Step(deltaTime);
            UnityAsync.Await.Step();
            ((FrameSynchronizationContext)synchronizationContext).RunPosted();
            SceneManager.FinishLoads();

            while (destroyQueue.Count > 0)
            {
                var target = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                target.DestroyNow();
            }
            Input.buttonsDown.Clear();
        }

        static List<Behaviour> LiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (var go in gameObjects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var component in go.components)
                        if (component is Behaviour behaviour)
                            list.Add(behaviour);
            return list;
        }

        /// <summary>
        /// Calls a message method by name, private ones and those of base classes included; an
        /// exception is logged and the frame goes on.
        /// </summary>
        internal static void SendMessage(Component target, string name)
        {
            var type = target.GetType();
            if (!messages.TryGetValue((type, name), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, name)] = method;
            }
            if (method == null || target.destroyed)
                return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException, target);
            }
        }
    }

    sealed class FrameSynchronizationContext : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback callback, object state)> posted = new Queue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback callback, object state)
        {
            lock (posted)
                posted.Enqueue((callback, state));
        }

        /// <summary>
        /// What runs meanwhile may post more; that runs too.
        /// </summary>
        internal void RunPosted()
        {
            while (true)
            {
                (SendOrPostCallback callback, object state) next;
                lock (posted)
                {
                    if (posted.Count == 0)
                        return;
                    next = posted.Dequeue();
                }
                next.callback(next.state);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>
    /// The host sets the mouse position and presses a button; a press lasts one frame.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<int> buttonsDown = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);

        public static void SetMouseButtonDown(int button) => buttonsDown.Add(button);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);

        /// <summary>
        /// The max is excluded; an empty range gives min.
        /// </summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void Log(LogType type, object message) => logMessageReceived?.Invoke(message?.ToString() ?? "Null", string.Empty, type);
    }

    public static class Debug
    {
        public static void Log(object message, Object context = null) => Application.Log(LogType.Log, message);
        public static void LogWarning(object message, Object context = null) => Application.Log(LogType.Warning, message);
        public static void LogError(object message, Object context = null) => Application.Log(LogType.Error, message);
        public static void LogException(Exception exception, Object context = null) => Application.Log(LogType.Exception, exception);
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// As the engine's default: a failed assertion logs its message as an error and the code goes on.
    /// </summary>
    public static class Assert
    {
        public static void IsTrue(bool condition, string message)
        {
            if (!condition)
                Debug.LogError("Assertion failed: " + message);
        }

        public static void IsFalse(bool condition, string message) => IsTrue(!condition, message);
    }
}
