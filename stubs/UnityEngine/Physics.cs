// Stand-in for Unity: a small physics world of box colliders and rigid bodies (gravity, forces,
// resting on what is below, contact messages) with ray and sphere casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public struct ContactPoint
    {
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        internal ContactPoint contact;
        public Collider collider => contact.otherCollider;
        /// <summary>
        /// The index is ignored and the single contact is always returned, while Unity returns the
        /// contact at that index and throws when the index is out of range.
        /// </summary>
        public ContactPoint GetContact(int index) => contact;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public ArticulationBody attachedArticulationBody => GetComponentInParent<ArticulationBody>();
        internal bool Live => enabled && gameObject.activeInHierarchy;
        internal virtual (Vector3 min, Vector3 max) LocalBox => (Vector3.zero, Vector3.zero);

        internal (Vector3 min, Vector3 max) WorldBounds()
        {
            var (a, b) = LocalBox;
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = transform.TransformPoint(new Vector3((i & 1) == 0 ? a.x : b.x, (i & 2) == 0 ? a.y : b.y, (i & 4) == 0 ? a.z : b.z));
                for (int k = 0; k < 3; k++) { min[k] = Mathf.Min(min[k], p[k]); max[k] = Mathf.Max(max[k], p[k]); }
            }
            return (min, max);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override (Vector3 min, Vector3 max) LocalBox => (center - size * 0.5f, center + size * 0.5f);
    }

    public class ArticulationBody : Behaviour
    {
        public Vector3 linearVelocity;
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;
        Vector3 velocityChange, angularChange;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        Vector3 Change(Vector3 f, ForceMode mode) =>
            mode == ForceMode.Force ? f * (Time.fixedDeltaTime / mass) :
            mode == ForceMode.Acceleration ? f * Time.fixedDeltaTime :
            mode == ForceMode.Impulse ? f / mass : f;

        /// <summary>Forces are gathered and take effect at the next physics step.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocityChange += Change(force, mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularChange += Change(torque, mode);
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public void Move(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }

        internal void Integrate(float dt)
        {
            Vector3 dv = velocityChange, dw = angularChange;
            velocityChange = angularChange = Vector3.zero;
            if (isKinematic) return;
            linearVelocity += dv + (useGravity ? Physics.gravity * dt : Vector3.zero);
            angularVelocity += dw;
            position += linearVelocity * dt;
            if (angularVelocity != Vector3.zero)
                rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * rotation;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        const float contactSlop = 0.01f;

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignoredLayers.Add((layer1, layer2)); ignoredLayers.Add((layer2, layer1)); }
            else { ignoredLayers.Remove((layer1, layer2)); ignoredLayers.Remove((layer2, layer1)); }
        }

        static List<Collider> LiveColliders() => EngineHost.scene.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToList();

        static bool Collides(Collider a, Collider b) => a.attachedRigidbody != b.attachedRigidbody && !ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer));

        static Vector3 Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) => new Vector3(
            Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x),
            Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y),
            Mathf.Min(a.max.z, b.max.z) - Mathf.Max(a.min.z, b.min.z));

        /// <summary>
        /// Moves every dynamic body, pushes it out of what it overlaps along the shallowest axis (a
        /// body that comes down onto a collider rests on its top), then sends contact messages.
        /// </summary>
        internal static void Step(float dt)
        {
            List<Collider> colliders = LiveColliders();
            foreach (Rigidbody rb in EngineHost.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
            {
                rb.Integrate(dt);
                if (rb.isKinematic) continue;
                foreach (Collider own in colliders.Where(c => c.attachedRigidbody == rb))
                    foreach (Collider other in colliders.Where(c => Collides(own, c)))
                    {
                        var a = own.WorldBounds();
                        var b = other.WorldBounds();
                        Vector3 o = Overlap(a, b);
                        if (o.x <= 0 || o.y <= 0 || o.z <= 0) continue;
                        int axis = o.x < o.y ? (o.x < o.z ? 0 : 2) : (o.y < o.z ? 1 : 2);
                        float sign = a.min[axis] + a.max[axis] > b.min[axis] + b.max[axis] ? 1 : -1;
                        Vector3 push = Vector3.zero, v = rb.linearVelocity;
                        push[axis] = o[axis] * sign;
                        rb.position += push;
                        if (v[axis] * sign < 0) v[axis] = 0;
                        if (axis == 1 && sign > 0)
                        {
                            // Resting on top: ground friction slows the slide and stops the spin.
                            v.x *= 0.8f; v.z *= 0.8f;
                            rb.angularVelocity = Vector3.zero;
                        }
                        rb.linearVelocity = v;
                    }
            }

            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (!Collides(a, b) || !((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))) continue;
                    Vector3 o = Overlap(a.WorldBounds(), b.WorldBounds());
                    if (o.x > -contactSlop && o.y > -contactSlop && o.z > -contactSlop) touching.Add((a, b));
                }
            // Only enter and exit messages are sent. This stub never sends OnCollisionStay, which
            // Unity sends every physics step while a contact lasts.
            foreach (var pair in touching.Where(p => !contacts.Contains(p)).ToList()) Notify(pair, "OnCollisionEnter");
            foreach (var pair in contacts.Where(p => !touching.Contains(p)).ToList()) Notify(pair, "OnCollisionExit");
            contacts.Clear();
            contacts.UnionWith(touching);
        }

        static void Notify((Collider a, Collider b) pair, string message)
        {
            Send(pair.a, pair.b, message);
            Send(pair.b, pair.a, message);
        }

        static void Send(Collider self, Collider other, string message)
        {
            if (self == null) return;
            GameObject target = self.attachedRigidbody?.gameObject ?? self.gameObject;
            EngineHost.SendMessage(target, message, new Collision { contact = new ContactPoint { otherCollider = other } }, true);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) => SphereCast(origin, 0, direction, out hit, maxDistance, layerMask);

        /// <summary>The nearest box on a masked layer along the ray, each box grown by the radius; a box the ray starts in is passed over.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            direction = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (BoxCollider box in LiveColliders().OfType<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Transform t = box.transform;
                Vector3 o = t.InverseTransformPoint(origin), d = t.InverseTransformPoint(origin + direction) - o, scale = t.lossyScale;
                var (min, max) = box.LocalBox;
                float enter = float.MinValue, exit = float.MaxValue;
                int enterAxis = 0;
                bool miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    float grow = radius / Mathf.Abs(scale[k]), lo = min[k] - grow, hi = max[k] + grow;
                    if (Mathf.Abs(d[k]) < 1e-8f) { miss = o[k] < lo || o[k] > hi; continue; }
                    float t1 = (lo - o[k]) / d[k], t2 = (hi - o[k]) / d[k];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > enter) { enter = t1; enterAxis = k; }
                    exit = Mathf.Min(exit, t2);
                    miss = enter > exit;
                }
                if (miss || enter < 0 || enter > best) continue;
                Vector3 n = Vector3.zero;
                n[enterAxis] = d[enterAxis] > 0 ? -1 : 1;
                best = enter;
                found = true;
                hit = new RaycastHit { point = origin + direction * enter, normal = (t.rotation * n).normalized, distance = enter, collider = box };
            }
            return found;
        }
    }
}
