// Stand-in for Unity: the player loop that the host drives (scene loading, lifecycle messages,
// frames and fixed steps), with Time, SceneManager, Application, Cursor and Screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>
    /// The host's handle on the engine: it registers scenes built in code, marks prefabs as assets
    /// and runs frames. Not part of Unity's API.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static int loading, activeScene = -1, pendingScene = -1;
        internal static bool running;

        /// <summary>Set by Application.Quit; the host ends its loop when it sees it.</summary>
        public static bool quitRequested { get; internal set; }

        /// <summary>Forgets every object, scene and input state, for a fresh start.</summary>
        public static void Reset()
        {
            scene.Clear(); destroyQueue.Clear(); invokes.Clear(); scenes.Clear();
            activeScene = pendingScene = -1;
            running = quitRequested = false;
            loading = 0;
            Time.time = Time.fixedTime = 0;
            Physics.contacts.Clear();
            Animator.pending.Clear();
            InputSystem.InputSystem.Reset();
        }

        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        internal static int SceneCount => scenes.Count;
        internal static string SceneName(int i) => scenes[i].name;
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        /// <summary>Takes the object and its children out of the running scene: a prefab kept as an asset.</summary>
        public static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            scene.Remove(go);
            foreach (Transform child in go.transform.children) MarkAsset(child.gameObject);
        }

        static void Load(int index)
        {
            pendingScene = -1;
            foreach (GameObject go in scene.ToArray()) if (go.transform.parent is null) DestroyNow(go);
            invokes.Clear();
            activeScene = index;
            running = true;
            loading++;
            scenes[index].build();
            loading--;
            // Unity deserializes the whole scene before it wakes any object.
            foreach (GameObject go in scene.ToArray()) Refresh(go, false);
        }

        internal static void RequestLoad(int index) => pendingScene = index;

        static IEnumerable<MonoBehaviour> Scripts() => scene.ToArray().SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray());

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in Scripts())
                if (mb.live && mb.started && !mb.destroyed) Call(mb, message, null, false);
        }

        /// <summary>One frame: input, Start, fixed steps with physics, Update, animation events, Invoke, destroys, scene loads.</summary>
        public static void Frame()
        {
            if (pendingScene >= 0) Load(pendingScene);
            Time.time += Time.frameDeltaTime;
            InputSystem.InputSystem.Update();
            foreach (MonoBehaviour mb in Scripts())
                if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start", null, false); }
            // Steps run until fixed time catches up, with no limit per frame; Unity caps this
            // catch-up through Time.maximumDeltaTime.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-4f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Send("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            // No LateUpdate message is ever sent here, though Unity sends it to enabled scripts
            // after Update.
            Send("Update");
            Animator.DispatchEvents();
            foreach (var call in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                invokes.Remove(call);
                if (call.target != null) Call(call.target, call.method, null, false);
            }
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            if (pendingScene >= 0) Load(pendingScene);
            InputSystem.InputSystem.EndFrame();
        }

        /// <summary>Runs Awake, OnEnable and OnDisable as the object's active state and the scripts' enabled flags require.</summary>
        internal static void Refresh(GameObject go, bool withChildren)
        {
            if (loading > 0 || !running || go.isAsset || go.destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed) continue;
                if (active && !mb.awoken) { mb.awoken = true; Call(mb, "Awake", null, false); }
                bool live = active && mb.enabled && go.activeInHierarchy;
                if (live != mb.live) { mb.live = live; Call(mb, live ? "OnEnable" : "OnDisable", null, false); }
            }
            if (withChildren)
                foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject, true);
        }

        static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                scene.Remove(go);
                return;
            }
            if (o is MonoBehaviour mb)
            {
                if (mb.live) { mb.live = false; Call(mb, "OnDisable", null, false); }
                if (mb.awoken) Call(mb, "OnDestroy", null, false);
            }
            o.destroyed = true;
            if (o is Component comp && !(o is Transform)) comp.gameObject.components.Remove(comp);
        }

        /// <summary>Sends a message by name, public or private, to every script on the object.</summary>
        internal static void SendMessage(GameObject go, string method, object arg, bool withArg)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray()) Call(mb, method, arg, withArg);
        }

        /// <summary>Calls a message by name; an exception is logged as Unity's console would and the caller goes on.</summary>
        internal static void Call(object target, string method, object arg, bool withArg)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, method, withArg), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == method && x.GetParameters().Length <= 1)
                        .OrderBy(x => x.GetParameters().Length == (withArg ? 1 : 0) ? 0 : 1).FirstOrDefault();
                methods[(type, method, withArg)] = m;
            }
            if (m == null) return;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { withArg ? arg : (m.GetParameters()[0].HasDefaultValue ? m.GetParameters()[0].DefaultValue : null) };
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    public static class Time
    {
        internal static bool inFixedStep;
        internal static float frameDeltaTime = 0.02f;
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02, Unity's default, with no setter; Unity lets scripts change it.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDeltaTime;
    }

    public static class Application
    {
        /// <summary>
        /// Only sets the flag for the host. A Unity player closes the application, and the Unity
        /// editor ignores the call.
        /// </summary>
        public static void Quit() => EngineHost.quitRequested = true;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        /// <summary>
        /// Only stored: nothing hides or confines a pointer, and there is no Cursor.visible as in
        /// Unity.
        /// </summary>
        public static CursorLockMode lockState;
    }

    public static class Screen
    {
        /// <summary>
        /// Writable fields with fixed defaults; Unity's Screen.width and Screen.height are
        /// read-only and give the current window size in pixels.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = EngineHost.activeScene, name = EngineHost.activeScene < 0 ? "" : EngineHost.SceneName(EngineHost.activeScene) };

        /// <summary>The load happens at the end of the frame; an index the host has not registered is an error.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= EngineHost.SceneCount)
            {
                Debug.LogError($"Scene with build index: {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            EngineHost.RequestLoad(sceneBuildIndex);
        }

        public static void LoadScene(string sceneName)
        {
            int index = EngineHost.SceneIndex(sceneName);
            if (index < 0) Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
            else EngineHost.RequestLoad(index);
        }
    }
}
