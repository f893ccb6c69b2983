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

        public Vector2 size
        {
            get => new Vector2(m_Width, m_Height);
            set
            {
                m_Width = value.x;
                m_Height = value.y;
            }
        }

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
