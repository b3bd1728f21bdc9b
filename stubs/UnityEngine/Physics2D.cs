// Stand-in for Unity's 2D physics (not the real engine): gravity, push-out from static colliders,
// trigger and collision messages, ray and circle casts on box bounds, and a motor-driven hinge.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Steps a small 2D world: motors turn hinge transforms, dynamic bodies fall and are pushed out
    /// of colliders without a rigidbody, box bounds are compared pairwise for enter, stay and exit
    /// messages, and casts test inflated bounds.
    /// </summary>
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public float gravityScale = 1;
        public RigidbodyType2D bodyType;
        public Vector2 centerOfMass;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType == RigidbodyType2D.Dynamic) velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Vector2 ClosestPoint(Vector2 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(offset - size / 2), Vector3.zero);
                b.Encapsulate(transform.TransformPoint(offset + size / 2));
                b.Encapsulate(transform.TransformPoint(offset + new Vector2(size.x, -size.y) / 2));
                b.Encapsulate(transform.TransformPoint(offset + new Vector2(-size.x, size.y) / 2));
                return b;
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct JointMotor2D
    {
        public float motorSpeed, maxMotorTorque;
    }

    public class HingeJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public bool useMotor;
        public JointMotor2D motor;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float CONTACT_SKIN = 0.01f, FRICTION = 0.4f;
        static readonly HashSet<(int, int)> s_ignoredLayers = new HashSet<(int, int)>();
        static HashSet<(Collider2D, Collider2D)> s_contacts = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<T> Live<T>() where T : Component => Engine.components.OfType<T>().Where(c => c.gameObject.activeInHierarchy && (c is not Behaviour b || b.enabled));

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) s_ignoredLayers.Add((Mathf.Min(layer1, layer2), Mathf.Max(layer1, layer2)));
            else s_ignoredLayers.Remove((Mathf.Min(layer1, layer2), Mathf.Max(layer1, layer2)));
        }

        static bool Pinned(Rigidbody2D body) => body.GetComponent<HingeJoint2D>() != null;

        internal static void Step(float dt)
        {
            // maxMotorTorque is never read; the hinge transform is turned directly by motorSpeed,
            // unlike Unity, where the torque limit caps the drive.
            foreach (var hinge in Live<HingeJoint2D>().Where(h => h.useMotor))
                hinge.transform.localRotation = Quaternion.Euler(0, 0, -hinge.motor.motorSpeed * dt) * hinge.transform.localRotation;

            var colliders = Live<Collider2D>().ToList();
            // Bodies with a HingeJoint2D get no gravity or motion, and bodies are only pushed out
            // of colliders without a rigidbody, unlike Unity, which simulates jointed bodies and
            // resolves body against body.
            foreach (var body in Live<Rigidbody2D>().Where(b => b.bodyType == RigidbodyType2D.Dynamic && !Pinned(b)))
            {
                body.velocity += gravity * body.gravityScale * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
                foreach (var own in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body))
                    foreach (var wall in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == null))
                        PushOut(body, own.bounds, wall.bounds, dt);
            }

            var bounds = colliders.ToDictionary(c => c, c => c.bounds);
            var bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = bodies[a], rb = bodies[b];
                    int la = a.gameObject.layer, lb = b.gameObject.layer;
                    if (ra == rb || Hinged(ra, rb) || Hinged(rb, ra) || s_ignoredLayers.Contains((Mathf.Min(la, lb), Mathf.Max(la, lb)))) continue;
                    float skin = a.isTrigger || b.isTrigger ? 0 : CONTACT_SKIN;
                    Bounds ba = bounds[a], bb = bounds[b];
                    if (ba.min.x < bb.max.x + skin && bb.min.x < ba.max.x + skin && ba.min.y < bb.max.y + skin && bb.min.y < ba.max.y + skin)
                        now.Add((a, b));
                }

            foreach (var pair in now) Notify(pair, s_contacts.Contains(pair) ? "Stay" : "Enter", bounds);
            foreach (var pair in s_contacts.Where(p => !now.Contains(p)).ToList()) Notify(pair, "Exit", null);
            s_contacts = now;
        }

        static bool Hinged(Rigidbody2D a, Rigidbody2D b) => a != null && b != null && a.GetComponent<HingeJoint2D>()?.connectedBody == b;

        static void PushOut(Rigidbody2D body, Bounds own, Bounds wall, float dt)
        {
            float left = own.max.x - wall.min.x, right = wall.max.x - own.min.x;
            float down = own.max.y - wall.min.y, up = wall.max.y - own.min.y;
            if (left <= 0 || right <= 0 || down <= 0 || up <= 0) return;
            float push = Mathf.Min(left, right, down, up);
            Vector3 move = push == up ? new Vector3(0, up) : push == down ? new Vector3(0, -down) : push == left ? new Vector3(-left, 0) : new Vector3(right, 0);
            body.transform.position += move;
            if (move.y * body.velocity.y < 0) body.velocity.y = 0;
            if (move.x * body.velocity.x < 0) body.velocity.x = 0;
            if (move.y > 0) body.velocity.x = Mathf.MoveTowards(body.velocity.x, 0, FRICTION * -gravity.y * dt);
        }

        static void Notify((Collider2D, Collider2D) pair, string phase, Dictionary<Collider2D, Bounds> bounds)
        {
            var (a, b) = pair;
            bool trigger = a.isTrigger || b.isTrigger;
            // No OnTriggerStay2D is ever sent here, unlike Unity, which sends it each step.
            if (trigger && phase == "Stay") return;
            var contacts = new ContactPoint2D[0];
            if (bounds != null)
            {
                Bounds ba = bounds[a], bb = bounds[b];
                var point = new Vector2(Mathf.Max(ba.min.x, bb.min.x) + Mathf.Min(ba.max.x, bb.max.x), Mathf.Max(ba.min.y, bb.min.y) + Mathf.Min(ba.max.y, bb.max.y)) / 2;
                contacts = new[] { new ContactPoint2D { point = point } };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Send(a, message, trigger ? b : new Collision2D { collider = b, contacts = contacts });
            Send(b, message, trigger ? a : new Collision2D { collider = a, contacts = contacts });
        }

        static void Send(Collider2D self, string message, object arg)
        {
            if (self.destroyed) return;
            var receivers = self.GetComponents<MonoBehaviour>().ToList();
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) receivers.AddRange(body.GetComponents<MonoBehaviour>());
            foreach (var m in receivers) if (!m.destroyed) m.Send(message, arg);
        }

        /// <summary>
        /// The default mask of -1 includes every layer, unlike Unity, whose default skips the
        /// Ignore Raycast layer.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            return CircleCast(origin, 0, direction, distance, layerMask);
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            direction = direction.normalized;
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (var c in Live<Collider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Bounds b = c.bounds;
                // The circle is swept as a square, so box corners are hit earlier than by Unity's
                // round cast.
                b = new Bounds(b.center, b.size + new Vector3(2 * radius, 2 * radius));
                float near = 0, far = distance;
                for (int axis = 0; axis < 2 && near <= far; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? direction.x : direction.y;
                    float min = axis == 0 ? b.min.x : b.min.y, max = axis == 0 ? b.max.x : b.max.y;
                    if (Mathf.Abs(d) < 1e-6f)
                    {
                        if (o < min || o > max) far = -1;
                        continue;
                    }
                    float t1 = (min - o) / d, t2 = (max - o) / d;
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (near <= far && near < best.distance)
                    best = new RaycastHit2D { collider = c, distance = near };
            }
            return best.collider == null ? default : best;
        }
    }
}
