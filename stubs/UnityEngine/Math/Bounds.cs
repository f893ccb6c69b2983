// Stand-in for Unity's math types (UnityEngine.Bounds, Ray, Rect): plain boxes, rays and rectangles so the game's code can run without the engine.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>Axis-aligned box given by its centre and size.</summary>
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        public Vector3 size
        {
            get => m_Extents * 2f;
            set => m_Extents = value * 0.5f;
        }

        public Vector3 extents
        {
            get => m_Extents;
            set => m_Extents = value;
        }

        public Vector3 min
        {
            get => m_Center - m_Extents;
            set => SetMinMax(value, max);
        }

        public Vector3 max
        {
            get => m_Center + m_Extents;
            set => SetMinMax(min, value);
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        public void Expand(float amount) => m_Extents += new Vector3(amount, amount, amount) * 0.5f;

        public void Expand(Vector3 amount) => m_Extents += amount * 0.5f;

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public bool Intersects(Bounds other)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            Vector3 otherLo = other.min;
            Vector3 otherHi = other.max;
            return lo.x <= otherHi.x && hi.x >= otherLo.x && lo.y <= otherHi.y && hi.y >= otherLo.y && lo.z <= otherHi.z && hi.z >= otherLo.z;
        }

        /// <summary>The point itself when inside, else the nearest point on the box.</summary>
        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
        }

        public float SqrDistance(Vector3 point) => (ClosestPoint(point) - point).sqrMagnitude;

        /// <summary>Slab test; distance along the ray (0 when it starts inside).</summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            Vector3 lo = min;
            Vector3 hi = max;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = ray.origin[axis];
                float direction = ray.direction[axis];
                if (Math.Abs(direction) < 1e-12f)
                {
                    if (origin < lo[axis] || origin > hi[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[axis] - origin) / direction;
                float t2 = (hi[axis] - origin) / direction;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                near = Math.Max(near, t1);
                far = Math.Min(far, t2);
                if (near > far || far < 0f)
                {
                    return false;
                }
            }
            distance = Math.Max(near, 0f);
            return true;
        }

        public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);

        public static bool operator ==(Bounds a, Bounds b) => a.center == b.center && a.extents == b.extents;
        public static bool operator !=(Bounds a, Bounds b) => !(a == b);

        public bool Equals(Bounds other) => m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(m_Center, m_Extents);
        public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
    }

    /// <summary>A ray; the direction is always kept normalized.</summary>
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get => m_Origin;
            set => m_Origin = value;
        }

        public Vector3 direction
        {
            get => m_Direction;
            set => m_Direction = value.normalized;
        }

        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;

        public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
    }

    /// <summary>A 2D rectangle from its minimum corner (x, y) and size.</summary>
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        [SerializeField] private float m_XMin;
        [SerializeField] private float m_YMin;
        [SerializeField] private float m_Width;
        [SerializeField] private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public Rect(Vector2 position, Vector2 size)
            : this(position.x, position.y, size.x, size.y)
        {
        }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);

        public float x
        {
            get => m_XMin;
            set => m_XMin = value;
        }

        public float y
        {
            get => m_YMin;
            set => m_YMin = value;
        }

        public float width
        {
            get => m_Width;
            set => m_Width = value;
        }

        public float height
        {
            get => m_Height;
            set => m_Height = value;
        }

        public Vector2 position
        {
            get => new Vector2(m_XMin, m_YMin);
            set
            {
                m_XMin = value.x;
                m_YMin = value.y;
            }
        }

        public Vector2 size
        {
            get => new Vector2(m_Width, m_Height);
            set
            {
                m_Width = value.x;
                m_Height = value.y;
            }
        }

        public Vector2 center => new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f);
        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 max => new Vector2(xMax, yMax);

        public float xMin
        {
            get => m_XMin;
            set
            {
                float oldMax = xMax;
                m_XMin = value;
                m_Width = oldMax - m_XMin;
            }
        }

        public float yMin
        {
            get => m_YMin;
            set
            {
                float oldMax = yMax;
                m_YMin = value;
                m_Height = oldMax - m_YMin;
            }
        }

        public float xMax
        {
            get => m_Width + m_XMin;
            set => m_Width = value - m_XMin;
        }

        public float yMax
        {
            get => m_Height + m_YMin;
            set => m_Height = value - m_YMin;
        }

        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;

        public bool Overlaps(Rect other) => other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;

        public static bool operator ==(Rect a, Rect b) => a.Equals(b);
        public static bool operator !=(Rect a, Rect b) => !a.Equals(b);

        public bool Equals(Rect other) => m_XMin.Equals(other.m_XMin) && m_YMin.Equals(other.m_YMin) && m_Width.Equals(other.m_Width) && m_Height.Equals(other.m_Height);
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(m_XMin, m_YMin, m_Width, m_Height);

        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + x.ToString("F2", c) + ", y:" + y.ToString("F2", c) + ", width:" + width.ToString("F2", c) + ", height:" + height.ToString("F2", c) + ")";
        }
    }
}
