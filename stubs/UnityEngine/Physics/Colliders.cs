// Stand-in for Unity's physics (UnityEngine): plain collider shapes in world space so the game's code can run without the engine.
using System;

namespace UnityEngine
{
    public class PhysicMaterial : Object { }

    /// <summary>
    /// A collider's shape in world space: an oriented box (centre c, rotation q, half extents h) or a
    /// segment a-b grown by radius r (a sphere when a == b, else a capsule); lo/hi bound it.
    /// </summary>
    internal struct Shape
    {
        public bool ok, box;
        public Vector3 c, h, a, b, lo, hi;
        public Quaternion q;
        public float r;

        public static Shape Box(Vector3 c, Quaternion q, Vector3 h)
        {
            Vector3 e = Abs(q * new Vector3(h.x, 0, 0)) + Abs(q * new Vector3(0, h.y, 0)) + Abs(q * new Vector3(0, 0, h.z));
            return new Shape { ok = true, box = true, c = c, q = q, h = h, lo = c - e, hi = c + e };
        }

        public static Shape Round(Vector3 a, Vector3 b, float r) =>
            new Shape { ok = true, a = a, b = b, r = r, c = (a + b) * 0.5f, lo = Vector3.Min(a, b) - Vector3.one * r, hi = Vector3.Max(a, b) + Vector3.one * r };

        public static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        /// <summary>Closest point of the core (the box itself, or the segment) to p.</summary>
        public Vector3 Core(Vector3 p)
        {
            if (box)
                return c + q * Vector3.Max(-h, Vector3.Min(h, Quaternion.Inverse(q) * (p - c)));
            Vector3 ab = b - a;
            float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0;
            return a + ab * t;
        }

        /// <summary>Closest point of the solid shape to p (p itself when inside).</summary>
        public Vector3 Closest(Vector3 p)
        {
            Vector3 k = Core(p), v = p - k;
            return v.magnitude <= r ? p : k + v.normalized * r;
        }

        public bool BoundsOverlap(Shape o) =>
            lo.x <= o.hi.x && o.lo.x <= hi.x && lo.y <= o.hi.y && o.lo.y <= hi.y && lo.z <= o.hi.z && o.lo.z <= hi.z;

        /// <summary>
        /// Solids overlap when the distance between their cores is at most the sum of their radii. The
        /// distance comes from alternating closest points between the two convex cores: exact when one
        /// core is a point, converging (to within the step limit) for segments and boxes.
        /// </summary>
        public bool Overlaps(Shape o)
        {
            Vector3 p = c;
            for (int i = 0; i < 32; i++)
            {
                Vector3 np = Core(o.Core(p));
                bool done = (np - p).sqrMagnitude < 1e-12f;
                p = np;
                if (done)
                    break;
            }
            return (o.Core(p) - p).magnitude <= r + o.r + 1e-4f;
        }

        /// <summary>
        /// Ray o + t d (d unit length) against the shape grown by <paramref name="grow"/>. A ray starting
        /// inside gives no hit, as in Unity. Sphere casts use grow = cast radius; for boxes that grows
        /// the box with sharp corners, a small over-estimate near edges and corners.
        /// </summary>
        public bool Ray(Vector3 o, Vector3 d, float grow, out float t, out Vector3 n)
        {
            t = float.PositiveInfinity;
            n = Vector3.zero;
            if (box)
            {
                Quaternion iq = Quaternion.Inverse(q);
                Vector3 lo = iq * (o - c), ld = iq * d, e = h + Vector3.one * grow;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(ld[i]) < 1e-9f)
                    {
                        if (Math.Abs(lo[i]) > e[i])
                            return false;
                        continue;
                    }
                    float t1 = (-e[i] - lo[i]) / ld[i], t2 = (e[i] - lo[i]) / ld[i];
                    if (t1 > t2)
                        (t1, t2) = (t2, t1);
                    if (t1 > tmin)
                    {
                        tmin = t1;
                        axis = i;
                    }
                    tmax = Math.Min(tmax, t2);
                }
                if (axis < 0 || tmin > tmax || tmin < 0)
                    return false;
                Vector3 ln = Vector3.zero;
                ln[axis] = -Mathf.Sign(ld[axis]);
                t = tmin;
                n = q * ln;
                return true;
            }

            float R = r + grow;
            if ((o - Core(o)).sqrMagnitude <= R * R)
                return false;
            float bestT = float.PositiveInfinity;
            Vector3 bestN = Vector3.zero;
            void Sphere(Vector3 s)
            {
                Vector3 oc = o - s;
                float hb = Vector3.Dot(oc, d), disc = hb * hb - (oc.sqrMagnitude - R * R);
                if (disc < 0)
                    return;
                float tc = -hb - (float)Math.Sqrt(disc);
                if (tc >= 0 && tc < bestT)
                {
                    bestT = tc;
                    bestN = (o + d * tc - s) / R;
                }
            }
            Sphere(a);
            Sphere(b);
            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 0)
            {
                // Side of the cylinder: solve in the plane across the axis, then keep hits between the ends.
                Vector3 ax = ab / len, oc = o - a;
                Vector3 dp = d - ax * Vector3.Dot(d, ax), op = oc - ax * Vector3.Dot(oc, ax);
                float qa = dp.sqrMagnitude, qb = Vector3.Dot(op, dp), disc = qb * qb - qa * (op.sqrMagnitude - R * R);
                if (qa > 1e-12f && disc >= 0)
                {
                    float tc = (-qb - (float)Math.Sqrt(disc)) / qa, s = Vector3.Dot(oc + d * tc, ax);
                    if (tc >= 0 && s >= 0 && s <= len && tc < bestT)
                    {
                        bestT = tc;
                        bestN = (o + d * tc - (a + ax * s)).normalized;
                    }
                }
            }
            t = bestT;
            n = bestN;
            return bestT < float.PositiveInfinity;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        /// <summary>Same object as sharedMaterial here (Unity would hand out an instance copy).</summary>
        public PhysicMaterial material { get => sharedMaterial; set => sharedMaterial = value; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal override void OnComponentAdded() => Physics.Init();

        internal abstract Shape GetShape();

        internal Vector3 World(Vector3 local) => transform.position + transform.rotation * Vector3.Scale(local, transform.lossyScale);

        internal Shape BoxShape(Vector3 center, Vector3 size) =>
            Shape.Box(World(center), transform.rotation, Shape.Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Shape s = GetShape();
            Vector3 d = ray.direction.normalized;
            if (!Physics.Live(this) || !s.ok || d == Vector3.zero || !s.Ray(ray.origin, d, 0, out float t, out Vector3 n) || t > maxDistance)
                return false;
            hitInfo = new RaycastHit { point = ray.origin + d * t, normal = n, distance = t, collider = this };
            return true;
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            Shape s = GetShape();
            return s.ok ? s.Closest(position) : position;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Shape GetShape() => BoxShape(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 s = Shape.Abs(transform.lossyScale), c = World(center);
            return Shape.Round(c, c, radius * Math.Max(s.x, Math.Max(s.y, s.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>Axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction = 1;

        internal override Shape GetShape()
        {
            Vector3 s = Shape.Abs(transform.lossyScale), axis = Vector3.zero, c = World(center);
            axis[direction] = 1;
            float r = radius * Math.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float half = Math.Max(0, height * s[direction] * 0.5f - r);
            Vector3 off = transform.rotation * axis * half;
            return Shape.Round(c - off, c + off, r);
        }
    }

    /// <summary>Tested as the oriented box of its mesh's bounds.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Shape GetShape() => sharedMesh == null ? default : BoxShape(sharedMesh.bounds.center, sharedMesh.bounds.size);
    }
}
