// Stand-in for Unity's player loop, written from what the game and the host need: it keeps the scene's
// objects, loads scenes through the builders the host registers, and runs a frame: input, fixed steps
// (FixedUpdate, Morpeh's fixed systems, physics), Morpeh's World.Default, Update, coroutines, LateUpdate,
// then the destroys of the frame. MonoBehaviour messages are found by reflection, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Scellecs.Morpeh;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static readonly Dictionary<string, Action> SceneBuilders = new();
        public static bool QuitRequested { get; set; }

        internal static readonly List<GameObject> objects = new();
        private static readonly List<MonoBehaviour> behaviours = new();
        private static readonly List<Coroutine> coroutines = new();
        private static readonly List<Object> pendingDestroy = new();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        internal static string activeScene = "";
        internal static string pendingScene;
        private static bool loading;
        private static double fixedAccumulator;

        public static void Frame(float deltaTime = 1f / 60f)
        {
            if (pendingScene != null)
            {
                var scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }

            InputSystem.InputSystem.Update();
            Time.Advance(deltaTime);

            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Send("FixedUpdate");
                Guard(() => World.Default.FixedUpdate(Time.fixedDeltaTime));
                Physics.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }

            Guard(() => World.Default.Update(Time.deltaTime));
            Send("Update");
            RunCoroutines();
            Send("LateUpdate");

            while (pendingDestroy.Count > 0)
            {
                var obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void Load(string scene)
        {
            foreach (var go in objects.ToArray())
            {
                if (go && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
            }

            Debug.Log($"[SceneManager] Loaded scene {scene}");
            activeScene = scene;
            loading = true;
            try
            {
                SceneBuilders[scene]();
            }
            finally
            {
                loading = false;
            }

            foreach (var go in objects.ToArray())
            {
                if (go && go.transform.parent == null) AwakeHierarchy(go);
            }
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            if (!loading && behaviour.gameObject.activeInHierarchy) Awake(behaviour);
        }

        internal static GameObject Created(GameObject clone)
        {
            behaviours.AddRange(clone.GetComponentsInChildren<MonoBehaviour>(true));
            AwakeHierarchy(clone);
            return clone;
        }

        internal static void AwakeHierarchy(GameObject go)
        {
            if (loading) return;
            foreach (var behaviour in go.GetComponentsInChildren<MonoBehaviour>())
            {
                if (!behaviour.awoken) Awake(behaviour);
            }
        }

        /// <summary>
        /// Awake is the only start-up message: Start, OnEnable and OnDisable are never sent,
        /// whereas Unity calls OnEnable on activation and Start before a behaviour's first Update.
        /// </summary>
        private static void Awake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            Invoke(behaviour, "Awake");
        }

        internal static void ScheduleDestroy(Object obj) => pendingDestroy.Add(obj);

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var component in go.components.ToArray()) DestroyComponent(component);
                go.transform.parent = null;
                objects.Remove(go);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }

            obj.destroyed = true;
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                if (behaviour.awoken) Invoke(behaviour, "OnDestroy");
                behaviours.Remove(behaviour);
            }

            component.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            // The first step runs at once even when the owner is inactive; Unity refuses to start
            // a coroutine on an inactive object and logs an error.
            Step(coroutine);
            if (!coroutine.done) coroutines.Add(coroutine);
            return coroutine;
        }

        private static void Step(Coroutine coroutine)
        {
            try
            {
                coroutine.done = !coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                coroutine.done = true;
                Debug.LogException(e);
            }
        }

        private static void RunCoroutines()
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                var running = !coroutine.done && coroutine.owner && coroutine.owner.gameObject.activeInHierarchy;
                // Only a WaitForSecondsRealtime yield delays the next step; any other yielded
                // value, a nested routine or Coroutine included, resumes next frame, whereas Unity
                // waits for a yielded coroutine to finish.
                if (running && !(coroutine.routine.Current is WaitForSecondsRealtime wait && Time.realtimeSinceStartup < wait.until - 1e-5f))
                    Step(coroutine);
                if (!running || coroutine.done) coroutines.Remove(coroutine);
            }
        }

        internal static void Send(string message, Component target = null, params object[] args)
        {
            IEnumerable<MonoBehaviour> receivers = target == null ? behaviours.ToArray() : target.GetComponents<MonoBehaviour>();
            foreach (var behaviour in receivers)
            {
                if (behaviour && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                    Invoke(behaviour, message, args);
            }
        }

        private static void Invoke(MonoBehaviour behaviour, string message, params object[] args)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message);
                messages[key] = method;
            }

            if (method == null) return;
            Guard(() => method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : args));
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException { InnerException: not null } t ? t.InnerException : e);
            }
        }
    }
}
