// Plain stand-in of the Unity 4 engine (not Unity's code): plain physics on axis-aligned boxes.
// Colliders are boxes (a rotated box is taken by its bounds); CharacterController.Move stops at
// solid colliders and reports the hits; trigger overlaps with a body (a CharacterController or a
// Rigidbody) send OnTriggerEnter/OnTriggerExit to both sides; a non-kinematic Rigidbody moves by
// its velocity and gravity and passes through other colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class Collider : Component
    {
        bool mEnabled = true;
        public bool isTrigger;

        public bool enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalExtents { get { return Vector3.one * 0.5f; } }

        /// <summary>
        /// Transform scale is not applied, so a box keeps its local size however the object is
        /// scaled, unlike Unity, whose collider bounds grow with the lossy scale.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Quaternion r = transform.rotation;
                Vector3 e = LocalExtents;
                Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
                Vector3 ext = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(transform.position + r * LocalCenter, ext * 2.0f);
            }
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        internal bool Live
        {
            get { return mEnabled && !mDestroyed && gameObject.activeInHierarchy; }
        }

        internal override void CopyFrom(Component source, Func<object, object> remap)
        {
            mEnabled = ((Collider)source).mEnabled;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents { get { return size * 0.5f; } }
    }

    public class CharacterController : Collider
    {
        public float height = 2.0f;
        public float radius = 0.5f;
        public Vector3 center;
        bool mGrounded;

        internal override Vector3 LocalCenter { get { return center; } }
        /// <summary>
        /// A box stands in for the capsule, with half-sizes of radius, half the height (at least
        /// radius) and radius. Unity uses a rounded capsule, so edges and corners stop this
        /// controller where Unity's would slide off.
        /// </summary>
        internal override Vector3 LocalExtents { get { return new Vector3(radius, Mathf.Max(height * 0.5f, radius), radius); } }

        public bool isGrounded { get { return mGrounded; } }

        /// <summary>
        /// The motion is applied one axis at a time, Y then X then Z, and each axis stops flat at
        /// the nearest solid box. Unity's stepOffset and slopeLimit climbing have no counterpart
        /// here.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            CollisionFlags flags = CollisionFlags.None;
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            const float skin = 0.01f;
            int[] order = { 1, 0, 2 };
            foreach (int axis in order)
            {
                float d = motion[axis];
                if (d == 0.0f)
                {
                    continue;
                }
                Bounds me = bounds;
                float sign = Mathf.Sign(d);
                float travel = Mathf.Abs(d);
                Collider hitCollider = null;
                foreach (Collider other in Physics.Colliders())
                {
                    if (other.isTrigger || other is CharacterController || other.transform.IsChildOf(transform))
                    {
                        continue;
                    }
                    Bounds b = other.bounds;
                    bool overlaps = true;
                    for (int k = 0; k < 3; k++)
                    {
                        if (k != axis && (me.max[k] - skin <= b.min[k] || me.min[k] + skin >= b.max[k]))
                        {
                            overlaps = false;
                            break;
                        }
                    }
                    if (!overlaps)
                    {
                        continue;
                    }
                    float gap = sign > 0 ? b.min[axis] - me.max[axis] : me.min[axis] - b.max[axis];
                    if (gap >= -skin && gap < travel)
                    {
                        travel = Mathf.Max(0.0f, gap);
                        hitCollider = other;
                    }
                }
                Vector3 step = Vector3.zero;
                step[axis] = sign * travel;
                transform.position += step;
                if (hitCollider != null)
                {
                    Vector3 normal = Vector3.zero;
                    normal[axis] = -sign;
                    Bounds after = bounds;
                    Vector3 point = after.center;
                    point[axis] = sign > 0 ? after.max[axis] : after.min[axis];
                    hits.Add(new ControllerColliderHit
                    {
                        collider = hitCollider, normal = normal, point = point
                    });
                    flags |= axis == 1 ? (sign < 0 ? CollisionFlags.Below : CollisionFlags.Above) : CollisionFlags.Sides;
                }
            }
            mGrounded = (flags & CollisionFlags.Below) != 0;
            foreach (ControllerColliderHit hit in hits)
            {
                if (!mDestroyed)
                {
                    gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
                }
            }
            return flags;
        }
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        // A force over one physics step on a body of mass 1 (the scripts only push this way).
        public void AddForce(Vector3 force)
        {
            if (!isKinematic)
            {
                velocity += force * Time.fixedDeltaTime;
            }
        }

        public void AddTorque(Vector3 torque)
        {
            if (!isKinematic)
            {
                // The torque is added straight to angularVelocity, as if the inertia were one
                // about every axis, unlike Unity, which divides by the body's inertia tensor.
                angularVelocity += torque * Time.fixedDeltaTime;
            }
        }

        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                return;
            }
            if (useGravity)
            {
                velocity += Physics.gravity * dt;
            }
            transform.position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 0.0f)
            {
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity.normalized) * transform.rotation;
            }
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0.0f, -9.81f, 0.0f);
        static readonly HashSet<long> sContacts = new HashSet<long>();
        static readonly Dictionary<long, KeyValuePair<Collider, Collider>> sPairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        internal static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Runtime.WorldComponents<Collider>())
            {
                if (c.Live)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in new List<Rigidbody>(Runtime.WorldComponents<Rigidbody>()))
            {
                if (rb.gameObject.activeInHierarchy)
                {
                    rb.Integrate(dt);
                }
            }
            List<Collider> all = Colliders();
            List<Collider> bodies = all.FindAll(c => c is CharacterController || c.attachedRigidbody != null);
            HashSet<long> now = new HashSet<long>();
            foreach (Collider body in bodies)
            {
                Bounds bb = body.bounds;
                foreach (Collider other in all)
                {
                    if (other == body || (!other.isTrigger && !body.isTrigger))
                    {
                        continue;
                    }
                    long key = Key(body, other);
                    if (now.Contains(key) || !bb.Intersects(other.bounds))
                    {
                        continue;
                    }
                    now.Add(key);
                    // Only enter and exit are sent. This stub has no OnTriggerStay, which Unity
                    // sends every physics step while a pair overlaps.
                    if (!sContacts.Contains(key))
                    {
                        sPairs[key] = new KeyValuePair<Collider, Collider>(body, other);
                        Notify(body, other, "OnTriggerEnter");
                    }
                }
            }
            foreach (long key in sContacts)
            {
                if (!now.Contains(key))
                {
                    KeyValuePair<Collider, Collider> pair = sPairs[key];
                    sPairs.Remove(key);
                    if (pair.Key.Live && pair.Value.Live)
                    {
                        Notify(pair.Key, pair.Value, "OnTriggerExit");
                    }
                }
            }
            sContacts.Clear();
            sContacts.UnionWith(now);
        }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        static void Notify(Collider a, Collider b, string message)
        {
            a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (b.Live && a.Live)
            {
                b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Ray ray = new Ray(origin, direction);
            float best = distance;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = c.bounds;
                float d;
                if (b.Contains(origin) || !b.IntersectRay(ray, out d) || d > best)
                {
                    continue;
                }
                best = d;
                found = true;
                Vector3 p = ray.GetPoint(d);
                // The normal is the reversed ray direction, not the face normal of the box that
                // Unity reports.
                hitInfo = new RaycastHit { collider = c, distance = d, point = p, normal = -ray.direction };
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.SqrDistance(position) <= radius * radius)
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        internal static void Clear()
        {
            sContacts.Clear();
            sPairs.Clear();
        }
    }
}
