// Stand-in for the Unity engine: a small 2D physics of boxes, bodies, ropes and layer queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Static
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float gravityScale = 1;
        internal Vector2 force;

        /// <summary>Acts over the next physics step, on a mass of 1.</summary>
        public void AddForce(Vector2 force)
        {
            this.force += force;
        }

        internal bool IsDynamic => bodyType == RigidbodyType2D.Dynamic;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal abstract Vector2 Size { get; }

        public Bounds bounds => new Bounds((Vector2)transform.position + offset, Size);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 Size => size;
    }

    /// <summary>Ties connectedBody to this object's body: on the circle of the given distance, or
    /// inside it with maxDistanceOnly.</summary>
    public class DistanceJoint2D : Behaviour
    {
        public float distance = 1;
        public bool maxDistanceOnly;
        public Rigidbody2D connectedBody;

        internal void Keep()
        {
            Vector2 anchor = transform.position;
            Vector2 rope = (Vector2)connectedBody.transform.position - anchor;
            float length = MathF.Sqrt(Physics2D.Dot(rope, rope));
            if (length == 0 || (maxDistanceOnly && length <= distance))
            {
                return;
            }
            Vector2 along = rope * (1 / length);
            // Only the connected body is moved and loses its velocity along the rope, while this
            // object's body is untouched. Unity's joint acts on both bodies.
            connectedBody.transform.position = anchor + along * distance;
            connectedBody.velocity -= along * Physics2D.Dot(connectedBody.velocity, along);
        }
    }

    public class Collision2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        /// <summary>The layer names of the project's settings, filled in by the host.</summary>
        public static readonly string[] layerNames = new string[32];

        public int value;

        static LayerMask()
        {
            layerNames[0] = "Default";
        }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(layerNames, layerName);

        public static int GetMask(params string[] names)
        {
            int mask = 0;
            foreach (string name in names)
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public static class Physics2D
    {
        // Overlaps thinner than this are touches, which never count.
        private const float Skin = 1e-4f;
        private static readonly Vector2 gravity = new Vector2(0, -9.81f);
        internal static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            ignored.Add((collider1, collider2));
            ignored.Add((collider2, collider1));
        }

        /// <summary>The nearest collider in the mask that the box meets when swept along direction
        /// for distance; a zero direction only tests overlap.</summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            float length = MathF.Sqrt(Dot(direction, direction));
            Vector2 travel = length == 0 ? Vector2.zero : direction * (distance / length);
            // The angle argument is ignored, so the box is never rotated, unlike Unity's BoxCast.
            return Sweep(origin, size * 0.5f, travel, layerMask);
        }

        /// <summary>The nearest collider in the mask whose inside the segment crosses.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            return Sweep(start, Vector2.zero, end - start, layerMask);
        }

        private static RaycastHit2D Sweep(Vector2 origin, Vector2 half, Vector2 travel, int layerMask)
        {
            RaycastHit2D nearest = default;
            float nearestEnter = float.MaxValue;
            foreach (Collider2D collider in World.All<Collider2D>())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = collider.bounds;
                float enter = 0, exit = 1;
                if (Slab(origin.x, travel.x, b.min.x - half.x, b.max.x + half.x, ref enter, ref exit)
                    && Slab(origin.y, travel.y, b.min.y - half.y, b.max.y + half.y, ref enter, ref exit)
                    && enter < exit && enter < nearestEnter)
                {
                    nearestEnter = enter;
                    nearest.collider = collider;
                }
            }
            return nearest;
        }

        // Narrows [enter, exit], the part of the sweep inside the open slab (low, high).
        private static bool Slab(float start, float travel, float low, float high, ref float enter, ref float exit)
        {
            low += Skin;
            high -= Skin;
            if (travel == 0)
            {
                return start > low && start < high;
            }
            float t1 = (low - start) / travel, t2 = (high - start) / travel;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return true;
        }

        internal static void Step(float dt)
        {
            List<Rigidbody2D> bodies = World.All<Rigidbody2D>();
            foreach (Rigidbody2D body in bodies)
            {
                if (body.IsDynamic)
                {
                    body.velocity += (gravity * body.gravityScale + body.force) * dt;
                    body.transform.position += (Vector3)(body.velocity * dt);
                }
                body.force = Vector2.zero;
            }
            foreach (DistanceJoint2D joint in World.All<DistanceJoint2D>())
            {
                if (joint.enabled && joint.connectedBody.IsDynamic)
                {
                    joint.Keep();
                }
            }
            HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
            List<Collider2D> colliders = World.All<Collider2D>();
            foreach (Rigidbody2D body in bodies)
            {
                Collider2D own = body.GetComponent<Collider2D>();
                if (!body.IsDynamic || own == null || own.isTrigger)
                {
                    continue;
                }
                foreach (Collider2D other in colliders)
                {
                    Rigidbody2D otherBody = other.GetComponent<Rigidbody2D>();
                    // Dynamic bodies are pushed out only of colliders with no body or a static
                    // one, so two dynamic bodies pass through each other, unlike in Unity.
                    if (other != own && !other.isTrigger && !ignored.Contains((own, other))
                        && (otherBody == null || !otherBody.IsDynamic) && PushOut(body, own, other))
                    {
                        touching.Add((own, other));
                    }
                }
            }
            HashSet<(Collider2D, Collider2D)> before = contacts;
            contacts = touching;
            foreach ((Collider2D own, Collider2D other) in touching)
            {
                if (!before.Contains((own, other)))
                {
                    // Only entering contacts send a message, and the Collision2D carries no data.
                    // Unity also sends OnCollisionStay2D and OnCollisionExit2D and fills in the
                    // contact details.
                    World.Send(own.gameObject, "OnCollisionEnter2D", new Collision2D());
                    World.Send(other.gameObject, "OnCollisionEnter2D", new Collision2D());
                }
            }
        }

        // Pushes the body out of other along the shallower axis, where it has moved into it.
        private static bool PushOut(Rigidbody2D body, Collider2D own, Collider2D other)
        {
            Bounds a = own.bounds, b = other.bounds;
            float dx = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x);
            float dy = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
            if (dx <= Skin || dy <= Skin)
            {
                return false;
            }
            if (dx < dy)
            {
                body.transform.position += new Vector3(a.center.x < b.center.x ? -dx : dx, 0);
                body.velocity.x = 0;
            }
            else
            {
                body.transform.position += new Vector3(0, a.center.y < b.center.y ? -dy : dy);
                body.velocity.y = 0;
            }
            return true;
        }
    }
}
