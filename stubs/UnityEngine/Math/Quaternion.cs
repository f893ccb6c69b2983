// Stand-in for Unity's math types (UnityEngine.Quaternion): plain rotation math so the game's code can run without the engine.
// Conventions as in Unity: left-handed, forward = +Z, Euler angles applied Z, then X, then Y (rotation = Y * X * Z).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < float.Epsilon)
            {
                return identity;
            }
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        /// <summary>Rotation by angle degrees about axis; identity for a zero angle or an unusable (zero or non-finite) axis.</summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (angle == 0f || !(n.sqrMagnitude > 1e-12f) || float.IsInfinity(n.sqrMagnitude))
            {
                return identity;
            }
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        /// <summary>
        /// Angle in degrees (0 to 360) and unit axis of the rotation. A rotation of (nearly) zero
        /// has no axis: the angle is 0 and the axis is positiveInfinity.
        /// </summary>
        public void ToAngleAxis(out float angle, out Vector3 axis)
        {
            Quaternion q = Normalize(this);
            float halfAngle = (float)Math.Acos(Mathf.Clamp(q.w, -1f, 1f));
            float sin = (float)Math.Sqrt(Math.Max(0f, 1f - q.w * q.w));
            if (sin < 1e-6f)
            {
                angle = 0f;
                axis = Vector3.positiveInfinity;
                return;
            }
            angle = halfAngle * 2f * Mathf.Rad2Deg;
            axis = new Vector3(q.x / sin, q.y / sin, q.z / sin);
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        /// <summary>Euler angles in degrees, each in [0, 360), such that Euler(eulerAngles) gives this rotation.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = Normalize(this);
                float m02 = 2f * (q.x * q.z + q.w * q.y);
                float m22 = 1f - 2f * (q.x * q.x + q.y * q.y);
                float m12 = 2f * (q.y * q.z - q.w * q.x);
                float m10 = 2f * (q.x * q.y + q.w * q.z);
                float m11 = 1f - 2f * (q.x * q.x + q.z * q.z);
                float m00 = 1f - 2f * (q.y * q.y + q.z * q.z);
                float m20 = 2f * (q.x * q.z - q.w * q.y);
                float sinX = Mathf.Clamp(-m12, -1f, 1f);
                float ex = (float)Math.Asin(sinX);
                float ey;
                float ez;
                if (Math.Abs(sinX) < 0.99999f)
                {
                    ey = (float)Math.Atan2(m02, m22);
                    ez = (float)Math.Atan2(m10, m11);
                }
                else
                {
                    // Gimbal lock: only Y +/- Z is defined; put it all on Y.
                    ey = (float)Math.Atan2(-m20, m00);
                    ez = 0f;
                }
                return new Vector3(WrapDegrees(ex * Mathf.Rad2Deg), WrapDegrees(ey * Mathf.Rad2Deg), WrapDegrees(ez * Mathf.Rad2Deg));
            }
            set => this = Euler(value);
        }

        private static float WrapDegrees(float degrees)
        {
            float r = degrees % 360f;
            if (r < 0f)
            {
                r += 360f;
            }
            return r >= 360f ? 0f : r;
        }

        /// <summary>Rotation whose +Z looks along forward and whose +Y is as close to upwards as possible.</summary>
        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            // A zero forward gives identity here without any message; Unity also returns identity
            // in this case but logs "Look rotation viewing vector is zero".
            if (f.sqrMagnitude < 1e-12f)
            {
                return identity;
            }
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1e-12f)
            {
                // Up is parallel to forward: take the shortest turn from +Z.
                return FromToRotation(Vector3.forward, f);
            }
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromBasis(r, u, f);
        }

        /// <summary>Quaternion of the rotation matrix whose columns are the given orthonormal axes.</summary>
        internal static Quaternion FromBasis(Vector3 right, Vector3 up, Vector3 forward)
        {
            float m00 = right.x, m10 = right.y, m20 = right.z;
            float m01 = up.x, m11 = up.y, m21 = up.z;
            float m02 = forward.x, m12 = forward.y, m22 = forward.z;
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return Normalize(q);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 a = fromDirection.normalized;
            Vector3 b = toDirection.normalized;
            if (a.sqrMagnitude < 1e-12f || b.sqrMagnitude < 1e-12f)
            {
                return identity;
            }
            float cos = Mathf.Clamp(Vector3.Dot(a, b), -1f, 1f);
            if (cos < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(a, Math.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up);
                return AngleAxis(180f, axis);
            }
            Vector3 c = Vector3.Cross(a, b);
            return Normalize(new Quaternion(c.x, c.y, c.z, 1f + cos));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float sqr = Dot(rotation, rotation);
            if (sqr < float.Epsilon)
            {
                return identity;
            }
            return new Quaternion(-rotation.x / sqr, -rotation.y / sqr, -rotation.z / sqr, rotation.w / sqr);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            a = Normalize(a);
            b = Normalize(b);
            float cos = Dot(a, b);
            if (cos < 0f)
            {
                // Take the short way round.
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                cos = -cos;
            }
            if (cos > 0.9995f)
            {
                return LerpUnclamped(a, b, t);
            }
            float angle = (float)Math.Acos(cos);
            float sin = (float)Math.Sin(angle);
            float wa = (float)Math.Sin((1f - t) * angle) / sin;
            float wb = (float)Math.Sin(t * angle) / sin;
            return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
        }

        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            return Normalize(new Quaternion(
                a.x + (b.x - a.x) * t,
                a.y + (b.y - a.y) * t,
                a.z + (b.z - a.z) * t,
                a.w + (b.w - a.w) * t));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        /// <summary>Rotates the point (vector) by the rotation.</summary>
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            // v' = v + 2w (q x v) + 2 q x (q x v), with q the vector part.
            Vector3 q = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 t = 2f * Vector3.Cross(q, point);
            return point + rotation.w * t + Vector3.Cross(q, t);
        }

        /// <summary>
        /// Equals compares components exactly, as Unity's does. Unity also defines == and != on
        /// Quaternion, which count rotations as equal when their dot product is above 1 - 1e-6.
        /// This stub defines neither, so == between quaternions does not compile against it.
        /// </summary>
        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);

        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(" + x.ToString("F5", c) + ", " + y.ToString("F5", c) + ", " + z.ToString("F5", c) + ", " + w.ToString("F5", c) + ")";
        }
    }
}
