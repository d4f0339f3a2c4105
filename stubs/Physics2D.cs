// Stand-in for the Unity engine: a plain 2D physics (bodies, colliders, contacts and their messages,
// raycasts, circle overlaps, a hinge joint) and the 3D raycast against box colliders. No friction,
// bounciness, sleeping or continuous collision: bodies move, fall, are pushed out of what they overlap
// and lose their speed into it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Physics2D.Simulate runs one fixed step in order: it integrates each simulated body, lets
    /// hinge joints pin their bodies, then tests every pair of colliders that belong to different
    /// bodies for overlap by separating axes. Solid pairs are pushed apart, and Enter, Stay and
    /// Exit messages go out by comparing this step's pairs with those kept in the static contacts
    /// set. Colliders give world-space circles, segments or polygons through Shapes, and Raycast
    /// and OverlapCircleAll test against those same shapes. The 3D Physics.Raycast clips the ray
    /// against box colliders only.
    /// </summary>
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezeRotation = 4
    }

    public enum CollisionDetectionMode2D
    {
        Discrete,
        Continuous
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1;
        public float mass = 1;
        public bool simulated = true;
        public RigidbodyConstraints2D constraints;
        public CollisionDetectionMode2D collisionDetectionMode;
        Vector2 force;
        float torque;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force / mass;
            }
            else
            {
                this.force += force;
            }
        }

        public void AddTorque(float torque) => this.torque += torque;

        // Forces act over the step; the moment of inertia is taken as the mass.
        internal void Integrate(float dt)
        {
            velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            angularVelocity += torque / mass * Mathf.Rad2Deg * dt;
            force = Vector2.zero;
            torque = 0;
            position += velocity * dt;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0)
            {
                angularVelocity = 0;
            }
            transform.Rotate(0, 0, angularVelocity * dt);
        }
    }

    public class HingeJoint2D : Behaviour
    {
        Rigidbody2D connected;
        [NonSerialized] bool holding;
        Vector2 offset;

        public Rigidbody2D connectedBody
        {
            get => connected;
            set
            {
                connected = value;
                holding = false;
            }
        }

        // Keeps its body at the offset from the connected body that it had when they were joined.
        internal void Hold()
        {
            Rigidbody2D body = GetComponent<Rigidbody2D>();
            // With no connected body this joint does nothing, whereas Unity's HingeJoint2D then
            // fixes its body to a point in world space. Where Unity lets the body swing about its
            // anchor, this one keeps a fixed offset and copies the connected velocity, so the body
            // never swings.
            if (!enabled || body == null || !Host.Alive(connected))
            {
                return;
            }
            if (!holding)
            {
                offset = body.position - connected.position;
                holding = true;
            }
            body.position = connected.position + offset;
            body.velocity = connected.velocity;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        // The body on this object or on its nearest parent.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal abstract List<Shape> Shapes();

        protected Vector2 World(Vector2 point) => transform.TransformPoint(new Vector3(point.x + offset.x, point.y + offset.y));

        protected Vector2[] World(Vector2[] points) => Array.ConvertAll(points, World);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override List<Shape> Shapes()
        {
            Vector3 scale = transform.lossyScale;
            return new List<Shape> { new Shape(World(Vector2.zero), radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y))) };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override List<Shape> Shapes()
        {
            float x = size.x / 2, y = size.y / 2;
            return new List<Shape> { new Shape(World(new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) })) };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        // Added with no points, it takes the rectangle of its object's sprite.
        internal override void OnAdded()
        {
            // Unity builds the points from the outline of the sprite's physics shape. This stub
            // uses only the sprite's rectangle, worked out from its size in pixels and its pivot.
            Sprite sprite = GetComponent<SpriteRenderer>()?.sprite;
            if (sprite != null)
            {
                float w = sprite.rect.width / Sprite.pixelsPerUnit, h = sprite.rect.height / Sprite.pixelsPerUnit;
                float left = -w * sprite.pivot.x, bottom = -h * sprite.pivot.y;
                points = new[] { new Vector2(left, bottom), new Vector2(left + w, bottom), new Vector2(left + w, bottom + h), new Vector2(left, bottom + h) };
            }
        }

        internal override List<Shape> Shapes() =>
            points != null && points.Length >= 3 ? new List<Shape> { new Shape(World(points)) } : new List<Shape>();
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override List<Shape> Shapes()
        {
            List<Shape> segments = new List<Shape>();
            Vector2[] world = World(points ?? new Vector2[0]);
            for (int i = 1; i < world.Length; i++)
            {
                segments.Add(new Shape(new[] { world[i - 1], world[i] }));
            }
            return segments;
        }
    }

    // A circle (no points), a segment (two points) or a convex polygon, in world space.
    internal struct Shape
    {
        public readonly Vector2[] points;
        public readonly Vector2 center;
        public readonly float radius;
        public readonly Vector2 min;
        public readonly Vector2 max;

        public Shape(Vector2 center, float radius)
        {
            points = null;
            this.center = center;
            this.radius = radius;
            min = center - new Vector2(radius, radius);
            max = center + new Vector2(radius, radius);
        }

        public Shape(Vector2[] points)
        {
            this.points = points;
            center = Vector2.zero;
            radius = 0;
            min = max = points[0];
            foreach (Vector2 p in points)
            {
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Collider2D collider;
        public Rigidbody2D rigidbody;
    }

    public static class Physics2D
    {
        internal static readonly Vector2 gravity = new Vector2(0, -9.81f);
        const float ContactOffset = 0.01f;
        const int IgnoreRaycastLayer = 2;
        internal static HashSet<(Collider2D a, Collider2D b)> contacts = new HashSet<(Collider2D, Collider2D)>();

        // The colliders that take part: enabled, on an active object in the scene, with no body or a simulated one.
        static List<Collider2D> Colliders()
        {
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (GameObject go in Host.objects)
            {
                foreach (Component c in go.components)
                {
                    if (c is Collider2D collider && collider.enabled && Host.Alive(collider) && (collider.attachedRigidbody?.simulated ?? true))
                    {
                        colliders.Add(collider);
                    }
                }
            }
            return colliders;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D nearest = new RaycastHit2D { distance = float.MaxValue };
            direction = direction.normalized;
            foreach (Collider2D collider in Colliders())
            {
                if ((1 << collider.gameObject.layer & layerMask) == 0)
                {
                    continue;
                }
                foreach (Shape shape in collider.Shapes())
                {
                    if (Cast(shape, origin, direction, Math.Min(distance, nearest.distance), out float d, out Vector2 normal))
                    {
                        nearest = new RaycastHit2D { collider = collider, distance = d, normal = normal, point = origin + direction * d };
                    }
                }
            }
            return nearest.collider == null ? new RaycastHit2D() : nearest;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            Shape circle = new Shape(point, radius);
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D collider in Colliders())
            {
                if (collider.gameObject.layer != IgnoreRaycastLayer && Touch(collider.Shapes(), new List<Shape> { circle }, out _, out float depth) && depth > 0)
                {
                    found.Add(collider);
                }
            }
            return found.ToArray();
        }

        // One fixed step: bodies move, joints hold, overlaps are pushed apart, then the messages go out.
        internal static void Simulate(float dt)
        {
            List<Collider2D> colliders = Colliders();
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (go.GetComponent<Rigidbody2D>() is Rigidbody2D body && body.simulated && Host.Alive(body))
                {
                    body.Integrate(dt);
                }
            }
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (go.GetComponent<HingeJoint2D>() is HingeJoint2D joint && Host.Alive(joint))
                {
                    joint.Hold();
                }
            }
            Dictionary<Collider2D, List<Shape>> shapes = new Dictionary<Collider2D, List<Shape>>();
            Dictionary<Collider2D, Rigidbody2D> bodies = new Dictionary<Collider2D, Rigidbody2D>();
            foreach (Collider2D collider in colliders)
            {
                shapes[collider] = collider.Shapes();
                bodies[collider] = collider.attachedRigidbody;
            }
            HashSet<(Collider2D a, Collider2D b)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = bodies[a], bodyB = bodies[b];
                    if (bodyA == bodyB || !Touch(shapes[a], shapes[b], out Vector2 normal, out float depth))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (!a.isTrigger && !b.isTrigger && depth > 0)
                    {
                        Separate(bodyA, bodyB, normal, depth);
                        shapes[a] = a.Shapes();
                        shapes[b] = b.Shapes();
                    }
                }
            }
            HashSet<(Collider2D a, Collider2D b)> before = contacts;
            contacts = now;
            foreach (var pair in now)
            {
                string phase = before.Contains(pair) ? "Stay" : "Enter";
                Notify(pair.a, pair.b, phase);
                Notify(pair.b, pair.a, phase);
            }
            foreach (var pair in before)
            {
                // Unity also sends OnCollisionExit2D when two solid colliders part. Here exits are
                // sent only for pairs with a trigger, and Notify also drops a solid Exit, so
                // OnCollisionExit2D never arrives.
                if (!now.Contains(pair) && (pair.a.isTrigger || pair.b.isTrigger))
                {
                    Notify(pair.a, pair.b, "Exit");
                    Notify(pair.b, pair.a, "Exit");
                }
            }
        }

        // Sends the contact message to every behaviour on the collider's object and its body's object.
        static void Notify(Collider2D self, Collider2D other, string phase)
        {
            if (!Host.Alive(self))
            {
                return;
            }
            bool trigger = self.isTrigger || other.isTrigger;
            if (!trigger && phase == "Exit")
            {
                return;
            }
            object argument = trigger ? other : (object)new Collision2D { gameObject = other.gameObject, collider = other, rigidbody = other.attachedRigidbody };
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            GameObject bodyObject = self.attachedRigidbody?.gameObject;
            foreach (GameObject target in bodyObject == null || bodyObject == self.gameObject ? new[] { self.gameObject } : new[] { self.gameObject, bodyObject })
            {
                foreach (Component c in target.components.ToArray())
                {
                    if (c is MonoBehaviour behaviour && behaviour.awoken && Host.Alive(behaviour))
                    {
                        Host.Send(behaviour, message, argument);
                    }
                }
            }
        }

        // Each body moves out by its share of the overlap (the lighter more) and they lose their speed into
        // each other; a collider with no body does not move.
        static void Separate(Rigidbody2D bodyA, Rigidbody2D bodyB, Vector2 normal, float depth)
        {
            float inverseA = bodyA == null ? 0 : 1 / bodyA.mass, inverseB = bodyB == null ? 0 : 1 / bodyB.mass;
            float approach = Vector2.Dot((bodyB?.velocity ?? Vector2.zero) - (bodyA?.velocity ?? Vector2.zero), normal);
            float impulse = Math.Max(0, -approach) / (inverseA + inverseB);
            if (bodyA != null)
            {
                bodyA.position -= normal * (depth * inverseA / (inverseA + inverseB));
                bodyA.velocity -= normal * (impulse * inverseA);
            }
            if (bodyB != null)
            {
                bodyB.position += normal * (depth * inverseB / (inverseA + inverseB));
                bodyB.velocity += normal * (impulse * inverseB);
            }
        }

        // The deepest overlap between two sets of shapes, within the contact offset; the normal points from a to b.
        static bool Touch(List<Shape> a, List<Shape> b, out Vector2 normal, out float depth)
        {
            bool touching = false;
            normal = Vector2.up;
            depth = -ContactOffset;
            foreach (Shape sa in a)
            {
                foreach (Shape sb in b)
                {
                    if (sa.max.x + ContactOffset >= sb.min.x && sb.max.x + ContactOffset >= sa.min.x &&
                        sa.max.y + ContactOffset >= sb.min.y && sb.max.y + ContactOffset >= sa.min.y &&
                        Overlap(sa, sb, out Vector2 n, out float d) && d > depth)
                    {
                        touching = true;
                        normal = n;
                        depth = d;
                    }
                }
            }
            return touching;
        }

        // Separating axes: the edge normals of both shapes and, for a circle, the axis to the nearest corner.
        static bool Overlap(Shape a, Shape b, out Vector2 normal, out float depth)
        {
            normal = Vector2.up;
            depth = float.MaxValue;
            if (a.points == null && b.points == null)
            {
                Vector2 d = b.center - a.center;
                depth = a.radius + b.radius - d.magnitude;
                if (d.magnitude > 1e-6f)
                {
                    normal = d.normalized;
                }
                return depth > -ContactOffset;
            }
            List<Vector2> axes = new List<Vector2>();
            AddAxes(a, b, axes);
            AddAxes(b, a, axes);
            foreach (Vector2 axis in axes)
            {
                Project(a, axis, out float minA, out float maxA);
                Project(b, axis, out float minB, out float maxB);
                float forward = maxA - minB, backward = maxB - minA;
                if (Math.Min(forward, backward) < depth)
                {
                    depth = Math.Min(forward, backward);
                    normal = forward < backward ? axis : -axis;
                }
                if (depth <= -ContactOffset)
                {
                    return false;
                }
            }
            return true;
        }

        static void AddAxes(Shape shape, Shape other, List<Vector2> axes)
        {
            if (shape.points == null)
            {
                Vector2 nearest = other.points[0];
                foreach (Vector2 p in other.points)
                {
                    if ((p - shape.center).magnitude < (nearest - shape.center).magnitude)
                    {
                        nearest = p;
                    }
                }
                if ((nearest - shape.center).magnitude > 1e-6f)
                {
                    axes.Add((nearest - shape.center).normalized);
                }
                return;
            }
            int edges = shape.points.Length == 2 ? 1 : shape.points.Length;
            for (int i = 0; i < edges; i++)
            {
                Vector2 edge = shape.points[(i + 1) % shape.points.Length] - shape.points[i];
                if (edge.magnitude > 1e-6f)
                {
                    axes.Add(new Vector2(-edge.y, edge.x).normalized);
                }
            }
        }

        static void Project(Shape shape, Vector2 axis, out float min, out float max)
        {
            if (shape.points == null)
            {
                float c = Vector2.Dot(shape.center, axis);
                min = c - shape.radius;
                max = c + shape.radius;
                return;
            }
            min = float.MaxValue;
            max = float.MinValue;
            foreach (Vector2 p in shape.points)
            {
                float d = Vector2.Dot(p, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        // A ray that starts inside a circle or polygon hits it at once, facing back along the ray.
        static bool Cast(Shape shape, Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = float.MaxValue;
            normal = -dir;
            if (shape.points == null)
            {
                Vector2 m = origin - shape.center;
                float b = Vector2.Dot(m, dir), c = Vector2.Dot(m, m) - shape.radius * shape.radius;
                if (c <= 0)
                {
                    distance = 0;
                    return true;
                }
                float disc = b * b - c;
                if (b > 0 || disc < 0 || -b - Math.Sqrt(disc) > maxDistance)
                {
                    return false;
                }
                distance = -b - (float)Math.Sqrt(disc);
                normal = (origin + dir * distance - shape.center).normalized;
                return true;
            }
            if (shape.points.Length > 2 && Inside(shape.points, origin))
            {
                distance = 0;
                return true;
            }
            int edges = shape.points.Length == 2 ? 1 : shape.points.Length;
            for (int i = 0; i < edges; i++)
            {
                Vector2 p = shape.points[i], e = shape.points[(i + 1) % shape.points.Length] - p;
                float denominator = Cross(dir, e);
                if (Math.Abs(denominator) < 1e-9f)
                {
                    continue;
                }
                float t = Cross(p - origin, e) / denominator, u = Cross(p - origin, dir) / denominator;
                if (t >= 0 && t <= maxDistance && t < distance && u >= 0 && u <= 1)
                {
                    distance = t;
                    normal = new Vector2(-e.y, e.x).normalized;
                    if (Vector2.Dot(normal, dir) > 0)
                    {
                        normal = -normal;
                    }
                }
            }
            return distance != float.MaxValue;
        }

        static bool Inside(Vector2[] polygon, Vector2 point)
        {
            bool anyLeft = false, anyRight = false;
            for (int i = 0; i < polygon.Length; i++)
            {
                float side = Cross(polygon[(i + 1) % polygon.Length] - polygon[i], point - polygon[i]);
                anyLeft |= side > 0;
                anyRight |= side < 0;
            }
            return !(anyLeft && anyRight);
        }
    }

    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        // The nearest box in front of the ray; the boxes are taken as unrotated.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (GameObject go in Host.objects)
            {
                // Unity's Physics.Raycast without a mask skips the Ignore Raycast layer. This stub
                // does not filter by layer, so boxes on that layer are hit too.
                if (!go.activeInHierarchy || !(go.GetComponent<BoxCollider>() is BoxCollider box))
                {
                    continue;
                }
                Vector3 c = box.transform.TransformPoint(box.center), half = Vector3.Scale(box.size, box.transform.lossyScale) / 2;
                float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
                float[] lo = { c.x - Math.Abs(half.x), c.y - Math.Abs(half.y), c.z - Math.Abs(half.z) };
                float[] hi = { c.x + Math.Abs(half.x), c.y + Math.Abs(half.y), c.z + Math.Abs(half.z) };
                float near = 0, far = float.MaxValue;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    if (Math.Abs(d[axis]) < 1e-9f)
                    {
                        far = o[axis] < lo[axis] || o[axis] > hi[axis] ? -1 : far;
                        continue;
                    }
                    float t1 = (lo[axis] - o[axis]) / d[axis], t2 = (hi[axis] - o[axis]) / d[axis];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                // A ray that starts inside a box hits it here at distance 0, while Unity's
                // Physics.Raycast does not detect colliders that contain the ray's origin.
                if (near <= far && near < nearest)
                {
                    nearest = near;
                    hitInfo.point = ray.origin + ray.direction * near;
                }
            }
            return nearest != float.MaxValue;
        }
    }
}
