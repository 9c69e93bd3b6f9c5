// Stand-in for Unity: the camera's projection and the rendering and animation components. Nothing
// is drawn: meshes, materials, sprites and animator controllers are named placeholders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object { }
    public class Material : Object { }
    public class Sprite : Object { }
    public class RuntimeAnimatorController : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>The first enabled camera on an active object of the running scene.</summary>
        public static Camera main => EngineHost.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Camera>()).FirstOrDefault(c => c.enabled);

        Vector3 Direction(Vector3 screen)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            return new Vector3((screen.x / Screen.width * 2 - 1) * tan * aspect, (screen.y / Screen.height * 2 - 1) * tan, 1);
        }

        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.rotation * Direction(position));

        /// <summary>z is the distance from the camera along its forward axis.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * (Direction(position) * position.z);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            return new Vector3((local.x / local.z / (tan * aspect) + 1) * 0.5f * Screen.width, (local.y / local.z / tan + 1) * 0.5f * Screen.height, local.z);
        }
    }

    /// <summary>
    /// Holds parameters and the current state; a state or trigger name can carry animation events
    /// (a method name and an optional argument), sent to the scripts of the Animator's object
    /// after Update when that trigger is set or that state is crossfaded to.
    /// </summary>
    public class Animator : Behaviour
    {
        internal static readonly List<(Animator animator, string method, object arg, bool withArg)> pending = new List<(Animator, string, object, bool)>();
        Dictionary<string, List<(string method, object arg, bool withArg)>> events = new Dictionary<string, List<(string, object, bool)>>();
        Dictionary<string, float> values = new Dictionary<string, float>();

        public float speed = 1;
        public RuntimeAnimatorController runtimeAnimatorController;

        /// <summary>The state last crossfaded to, or the trigger last set.</summary>
        public string state { get; private set; } = "";

        /// <summary>For the host: an animation event on a state or trigger.</summary>
        public void AddEvent(string stateOrTrigger, string method, object arg = null)
        {
            if (!events.ContainsKey(stateOrTrigger)) events[stateOrTrigger] = new List<(string, object, bool)>();
            events[stateOrTrigger].Add((method, arg, arg != null));
        }

        public void SetBool(string name, bool value) => values[name] = value ? 1 : 0;
        public bool GetBool(string name) => GetFloat(name) != 0;
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out float v) ? v : 0;
        public void SetTrigger(string name) { values[name] = 1; Play(name); }
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);

        void Play(string name)
        {
            state = name;
            if (events.TryGetValue(name, out var list))
                foreach (var e in list) pending.Add((this, e.method, e.arg, e.withArg));
        }

        internal static void DispatchEvents()
        {
            var due = pending.ToArray();
            pending.Clear();
            foreach (var e in due)
                if (e.animator != null && e.animator.enabled && e.animator.gameObject.activeInHierarchy)
                    EngineHost.SendMessage(e.animator.gameObject, e.method, e.arg, e.withArg);
        }
    }
}
