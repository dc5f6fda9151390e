// Stands in for the Unity engine's player loop, time, input and logging. Engine and Input.Hold are
// the stand-in's own: the host lays out objects, holds keys and runs frames through them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        internal static float time;
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> Objects => objects.Where(g => g.activeInHierarchy);

        /// <summary>One frame in Unity's order: Start, then FixedUpdate and a physics step while time runs,
        /// Update, LateUpdate and the destroys that are due.</summary>
        public static void RunFrame() {
            List<MonoBehaviour> unstarted;
            while ((unstarted = Live().Where(b => !b.started).ToList()).Count > 0) {
                foreach (var b in unstarted.Where(b => b.enabled)) {
                    b.started = true;
                    Send(b, "Start");
                }
            }

            // Exactly one FixedUpdate and physics step runs per frame while time runs, unlike
            // Unity, which runs zero or more fixed steps per frame depending on elapsed time.
            if (Time.timeScale > 0) {
                Broadcast("FixedUpdate");
                Physics.Step();
            }

            Broadcast("Update");
            Broadcast("LateUpdate");
            time += Time.deltaTime;
            foreach (var due in destroys.Where(d => d.due <= time).ToList()) {
                destroys.Remove(due);
                Remove(due.obj);
            }

            Input.down.Clear();
        }

        /// <summary>Destroys every object at once, as loading a scene does.</summary>
        internal static void Clear() {
            objects.ToList().ForEach(Remove);
            destroys.Clear();
        }

        private static void Remove(Object obj) {
            obj.destroyed = true;
            if (obj is Component component) {
                component.gameObject.components.Remove(component);
            } else if (obj is GameObject gameObject && objects.Remove(gameObject)) {
                gameObject.components.ForEach(c => c.destroyed = true);
                gameObject.Children().ToList().ForEach(Remove);
            }
        }

        internal static void Awaken() {
            foreach (var b in Behaviours(objects.Where(g => g.activeInHierarchy)).Where(b => !b.awoken).ToList()) {
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        private static IEnumerable<MonoBehaviour> Behaviours(IEnumerable<GameObject> gameObjects) {
            return gameObjects.SelectMany(g => g.components).OfType<MonoBehaviour>();
        }

        private static IEnumerable<MonoBehaviour> Live() => Behaviours(Objects).Where(b => b.enabled);

        private static void Broadcast(string message) {
            Live().ToList().ForEach(b => Send(b, message));
        }

        /// <summary>Calls the message on each enabled component of the object, if it is active.</summary>
        internal static void SendMessage(GameObject target, string message, object argument) {
            target.components.OfType<MonoBehaviour>().ToList().ForEach(b => Send(b, message, argument));
        }

        private static void Send(MonoBehaviour b, string message, params object[] arguments) {
            if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy) return;
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var method)) {
                method = messages[key] = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }

            method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : arguments, null);
        }
    }

    public static class Time {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Tied to the fixed step and the time scale, unlike Unity, where deltaTime is the measured
        /// frame time; a frame at scale 1 is 0.02 seconds here.
        /// </summary>
        public static float deltaTime => fixedDeltaTime * timeScale;
    }

    public enum KeyCode {
        A,
        D,
        LeftArrow,
        RightArrow,
        Escape
    }

    public static class Input {
        private static HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>The stand-in's own: holds these keys, and only these, from the next frame on.</summary>
        public static void Hold(params KeyCode[] keys) {
            down.UnionWith(keys.Except(held));
            held = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void DrawLine(Vector3 start, Vector3 end, Color color) {
        }
    }
}
