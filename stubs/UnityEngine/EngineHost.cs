// Stand-in for the Unity engine's player loop (UnityEngine). EngineHost is the host-side API used
// only by the example and the tests: one call runs one frame, in Unity's order of messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal enum Phase
        {
            Immediate,
            Update,
            EndOfFrame
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Runs after the behaviours' Update and coroutines: UniRx, DOTween and the service stand-ins hook here.</summary>
        public static event Action AfterUpdate = () => { };

        /// <summary>Runs after the behaviours' LateUpdate.</summary>
        public static event Action AfterLateUpdate = () => { };

        /// <summary>Raised by Reset, so the libraries' stand-ins drop what they were running.</summary>
        public static event Action Resetting = () => { };

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Every URL the game opened, in order.</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();

        internal static void Register(GameObject gameObject)
        {
            objects.Add(gameObject);
        }

        internal static IEnumerable<GameObject> SceneObjects() =>
            objects.Where(g => !g.destroyed && g.InScene).ToList();

        /// <summary>All live scene objects that are active in the hierarchy.</summary>
        public static IEnumerable<GameObject> ActiveObjects() => SceneObjects().Where(g => g.activeInHierarchy);

        /// <summary>The components of a type on live scene objects, inactive ones included.</summary>
        public static List<T> Components<T>() => SceneObjects().SelectMany(g => g.GetComponents<T>()).ToList();

        #region Assets

        /// <summary>Registers a prefab or other asset under its name; a prefab is kept out of the scene.</summary>
        public static void RegisterAsset(string name, Object asset)
        {
            if (asset is GameObject prefab)
            {
                prefab.isAsset = true;
                prefab.keptOnLoad = true;
                prefab.activeSelfValue = true;
            }
            assets[name] = asset;
        }

        public static Object FindAsset(string name) => assets.TryGetValue(name, out var asset) ? asset : null;

        #endregion

        #region Lifecycle

        internal static void Activate(GameObject gameObject)
        {
            foreach (var behaviour in Behaviours(gameObject.transform))
            {
                if (behaviour.gameObject.activeInHierarchy && !behaviour.destroyed) Wake(behaviour);
            }
        }

        internal static void Deactivate(GameObject gameObject)
        {
            foreach (var behaviour in Behaviours(gameObject.transform)) Disable(behaviour);
        }

        private static List<MonoBehaviour> Behaviours(Transform root)
        {
            var result = new List<MonoBehaviour>();
            void Walk(Transform t)
            {
                result.AddRange(t.gameObject.components.OfType<MonoBehaviour>());
                foreach (var child in t.children.ToList()) Walk(child);
            }
            Walk(root);
            return result;
        }

        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour behaviour) || !behaviour.gameObject.activeInHierarchy) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Messages.Call(behaviour, "Awake", null);
            }
            if (behaviour.enabled && !behaviour.onEnableCalled && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed)
            {
                behaviour.onEnableCalled = true;
                Messages.Call(behaviour, "OnEnable", null);
            }
        }

        internal static void Disable(MonoBehaviour behaviour)
        {
            behaviour.coroutines.Clear();
            if (!behaviour.onEnableCalled) return;
            behaviour.onEnableCalled = false;
            Messages.Call(behaviour, "OnDisable", null);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is null || obj.destroyed) return;
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject gameObject:
                    if (gameObject.InScene && gameObject.activeInHierarchy) Deactivate(gameObject);
                    foreach (var behaviour in Behaviours(gameObject.transform))
                    {
                        if (behaviour.awoken && !behaviour.destroyed) Messages.Call(behaviour, "OnDestroy", null);
                    }
                    MarkDestroyed(gameObject.transform);
                    gameObject.transform.parent?.children.Remove(gameObject.transform);
                    break;
                case MonoBehaviour behaviour:
                    Disable(behaviour);
                    if (behaviour.awoken) Messages.Call(behaviour, "OnDestroy", null);
                    behaviour.destroyed = true;
                    behaviour.gameObject.components.Remove(behaviour);
                    break;
                case Component component:
                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void MarkDestroyed(Transform t)
        {
            t.gameObject.destroyed = true;
            foreach (var component in t.gameObject.components) component.destroyed = true;
            foreach (var child in t.children) MarkDestroyed(child);
            objects.Remove(t.gameObject);
        }

        #endregion

        #region Frame loop

        /// <summary>Runs one frame of the given length in seconds of real time.</summary>
        public static void Frame(float seconds)
        {
            Time.Advance(seconds);
            Input.BeginFrame();

            var behaviours = ActiveBehaviours();
            foreach (var behaviour in behaviours)
            {
                if (!behaviour.started && IsRunning(behaviour))
                {
                    behaviour.started = true;
                    Messages.Call(behaviour, "Start", null);
                }
            }

            if (Physics2D.autoSimulation)
            {
                foreach (var body in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody2D>()).ToList())
                {
                    body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
                }
            }

            foreach (var behaviour in behaviours)
            {
                if (behaviour.started && IsRunning(behaviour)) Messages.Call(behaviour, "Update", null);
            }
            StepCoroutines(Phase.Update);
            AfterUpdate();

            foreach (var behaviour in ActiveBehaviours())
            {
                if (behaviour.started && IsRunning(behaviour)) Messages.Call(behaviour, "LateUpdate", null);
            }
            AfterLateUpdate();
            StepCoroutines(Phase.EndOfFrame);

            var due = pendingDestroys.Where(p => p.Value <= Time.time).ToList();
            foreach (var pair in due)
            {
                pendingDestroys.Remove(pair);
                DestroyNow(pair.Key);
            }

            SceneManagement.SceneManager.ProcessPendingLoad();
        }

        /// <summary>Runs frames of the given length until the given time in seconds has passed.</summary>
        public static void Run(float seconds, float frame = 1f / 30f)
        {
            for (float passed = 0f; passed < seconds - 1e-4f; passed += frame)
            {
                Frame(Math.Min(frame, seconds - passed));
            }
        }

        private static bool IsRunning(MonoBehaviour behaviour) =>
            !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        private static List<MonoBehaviour> ActiveBehaviours() =>
            SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        private static void StepCoroutines(Phase phase)
        {
            foreach (var behaviour in ActiveBehaviours())
            {
                foreach (var coroutine in behaviour.coroutines.ToList())
                {
                    if (IsRunning(behaviour)) coroutine.Step(phase);
                }
            }
        }

        /// <summary>Destroys every object not kept by the scene change, as a scene load does; with
        /// keptToo, the kept ones as well.</summary>
        internal static void UnloadScene(bool keptToo = false)
        {
            foreach (var gameObject in SceneObjects().Where(g => g.transform.parent == null && (keptToo || !g.keptOnLoad)).ToList())
            {
                DestroyNow(gameObject);
            }
        }

        /// <summary>Destroys every loaded object, as the engine does when the application quits.</summary>
        internal static void Quit()
        {
            UnloadScene(true);
            QuitRequested = true;
        }

        /// <summary>Destroys everything and starts the clock again, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (var gameObject in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(gameObject);
            objects.Clear();
            pendingDestroys.Clear();
            assets.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Physics2D.autoSimulation = true;
            SceneManagement.SceneManager.Reset();
            Social.Active = new SocialPlatforms.NoSocialPlatform();
            Debug.Errors.Clear();
            Resetting();
        }

        #endregion

        #region Input

        /// <summary>A tap at the given screen position, seen as a mouse button press in the next frame.</summary>
        public static void Tap(Vector2 screenPosition) => Input.QueueTap(screenPosition);

        /// <summary>A key pressed in the next frame and released in the frame after it.</summary>
        public static void PressKey(KeyCode key) => Input.QueueKey(key);

        /// <summary>Delivers a message such as OnTriggerEnter2D to every behaviour on the object.</summary>
        public static void Send(GameObject target, string message, object argument = null)
        {
            if (target != null && target.activeInHierarchy) target.SendMessage(message, argument);
        }

        /// <summary>Delivers OnApplicationFocus to every active behaviour.</summary>
        public static void Focus(bool hasFocus)
        {
            foreach (var behaviour in ActiveBehaviours()) Messages.Call(behaviour, "OnApplicationFocus", hasFocus);
        }

        #endregion
    }

    /// <summary>Calls a message method by name on a behaviour, as Unity does, logging what it throws.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static object Call(MonoBehaviour behaviour, string name, object argument)
        {
            var method = Find(behaviour.GetType(), name);
            if (method == null) return null;
            var parameters = method.GetParameters();
            try
            {
                return method.Invoke(behaviour, parameters.Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException ?? exception);
                return null;
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            }
            cache[(type, name)] = found;
            return found;
        }
    }
}
