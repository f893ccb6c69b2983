// Stand-in for Unity.Mathematics: the small vector types and math functions the game's mesh code uses, so it can run without the package.
using System;
using System.Globalization;
using UnityEngine;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float2 : IEquatable<float2>
    {
        public float x;
        public float y;

        public float2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float2(float v)
            : this(v, v)
        {
        }

        public static readonly float2 zero = default;

        public float2 xy { get => new float2(x, y); set { x = value.x; y = value.y; } }
        public float2 yx => new float2(y, x);

        public static float2 operator +(float2 a, float2 b) => new float2(a.x + b.x, a.y + b.y);
        public static float2 operator -(float2 a, float2 b) => new float2(a.x - b.x, a.y - b.y);
        public static float2 operator *(float2 a, float2 b) => new float2(a.x * b.x, a.y * b.y);
        public static float2 operator /(float2 a, float2 b) => new float2(a.x / b.x, a.y / b.y);
        public static float2 operator *(float2 a, float b) => new float2(a.x * b, a.y * b);
        public static float2 operator *(float a, float2 b) => new float2(a * b.x, a * b.y);
        public static float2 operator /(float2 a, float b) => new float2(a.x / b, a.y / b);
        public static float2 operator -(float2 a) => new float2(-a.x, -a.y);

        public static implicit operator float2(float v) => new float2(v, v);
        public static implicit operator float2(Vector2 v) => new float2(v.x, v.y);
        public static implicit operator Vector2(float2 v) => new Vector2(v.x, v.y);

        public bool Equals(float2 other) => x.Equals(other.x) && y.Equals(other.y);
        public override bool Equals(object other) => other is float2 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "float2({0}f, {1}f)", x, y);
    }

    [Serializable]
    public struct float3 : IEquatable<float3>
    {
        public float x;
        public float y;
        public float z;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float3(float2 xy, float z)
            : this(xy.x, xy.y, z)
        {
        }

        public float3(float v)
            : this(v, v, v)
        {
        }

        public static readonly float3 zero = default;

        public float2 xy { get => new float2(x, y); set { x = value.x; y = value.y; } }
        public float2 xz { get => new float2(x, z); set { x = value.x; z = value.y; } }
        public float2 yz { get => new float2(y, z); set { y = value.x; z = value.y; } }
        public float3 xyz { get => this; set => this = value; }

        public float this[int index]
        {
            get => index switch { 0 => x, 1 => y, 2 => z, _ => throw new IndexOutOfRangeException() };
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator *(float3 a, float3 b) => new float3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float3 operator /(float3 a, float3 b) => new float3(a.x / b.x, a.y / b.y, a.z / b.z);
        public static float3 operator *(float3 a, float b) => new float3(a.x * b, a.y * b, a.z * b);
        public static float3 operator *(float a, float3 b) => new float3(a * b.x, a * b.y, a * b.z);
        public static float3 operator /(float3 a, float b) => new float3(a.x / b, a.y / b, a.z / b);
        public static float3 operator -(float3 a) => new float3(-a.x, -a.y, -a.z);

        public static implicit operator float3(float v) => new float3(v, v, v);
        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator Vector3(float3 v) => new Vector3(v.x, v.y, v.z);

        public bool Equals(float3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        public override bool Equals(object other) => other is float3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "float3({0}f, {1}f, {2}f)", x, y, z);
    }

    [Serializable]
    public struct float4 : IEquatable<float4>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public float4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public float4(float3 xyz, float w)
            : this(xyz.x, xyz.y, xyz.z, w)
        {
        }

        public float4(float v)
            : this(v, v, v, v)
        {
        }

        public static readonly float4 zero = default;

        public float2 xy { get => new float2(x, y); set { x = value.x; y = value.y; } }
        public float2 xz { get => new float2(x, z); set { x = value.x; z = value.y; } }
        public float2 xw { get => new float2(x, w); set { x = value.x; w = value.y; } }
        public float2 zw { get => new float2(z, w); set { z = value.x; w = value.y; } }
        public float3 xyz { get => new float3(x, y, z); set { x = value.x; y = value.y; z = value.z; } }

        public static float4 operator +(float4 a, float4 b) => new float4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
        public static float4 operator -(float4 a, float4 b) => new float4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
        public static float4 operator *(float4 a, float4 b) => new float4(a.x * b.x, a.y * b.y, a.z * b.z, a.w * b.w);
        public static float4 operator *(float4 a, float b) => new float4(a.x * b, a.y * b, a.z * b, a.w * b);
        public static float4 operator *(float a, float4 b) => new float4(a * b.x, a * b.y, a * b.z, a * b.w);
        public static float4 operator /(float4 a, float b) => new float4(a.x / b, a.y / b, a.z / b, a.w / b);
        public static float4 operator -(float4 a) => new float4(-a.x, -a.y, -a.z, -a.w);

        public static implicit operator float4(float v) => new float4(v, v, v, v);
        public static implicit operator float4(Vector4 v) => new float4(v.x, v.y, v.z, v.w);
        public static implicit operator Vector4(float4 v) => new Vector4(v.x, v.y, v.z, v.w);

        public bool Equals(float4 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object other) => other is float4 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "float4({0}f, {1}f, {2}f, {3}f)", x, y, z, w);
    }

    [Serializable]
    public struct int3 : IEquatable<int3>
    {
        public int x;
        public int y;
        public int z;

        public int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static readonly int3 zero = default;

        public static int3 operator +(int3 a, int3 b) => new int3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static int3 operator +(int3 a, int b) => new int3(a.x + b, a.y + b, a.z + b);

        public bool Equals(int3 other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals(object other) => other is int3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => "int3(" + x + ", " + y + ", " + z + ")";
    }

#pragma warning disable CS8981 // the package's lower-case names (math, float2, ...) are kept
    public static class math
    {
        public const float PI = (float)Math.PI;

        public static float2 float2(float x, float y) => new float2(x, y);
        public static float3 float3(float x, float y, float z) => new float3(x, y, z);
        public static float4 float4(float x, float y, float z, float w) => new float4(x, y, z, w);
        public static float4 float4(float3 xyz, float w) => new float4(xyz, w);
        public static int3 int3(int x, int y, int z) => new int3(x, y, z);

        public static float3 up() => new float3(0f, 1f, 0f);
        public static float3 down() => new float3(0f, -1f, 0f);
        public static float3 forward() => new float3(0f, 0f, 1f);
        public static float3 right() => new float3(1f, 0f, 0f);

        public static float sin(float x) => (float)Math.Sin(x);
        public static float cos(float x) => (float)Math.Cos(x);
        public static float sqrt(float x) => (float)Math.Sqrt(x);
        public static float abs(float x) => Math.Abs(x);
        public static float min(float a, float b) => Math.Min(a, b);
        public static float max(float a, float b) => Math.Max(a, b);
        public static float clamp(float x, float a, float b) => Math.Max(a, Math.Min(b, x));
        public static float saturate(float x) => clamp(x, 0f, 1f);
        public static float lerp(float a, float b, float t) => a + (b - a) * t;
        public static float radians(float degrees) => degrees * (PI / 180f);

        public static float dot(float2 a, float2 b) => a.x * b.x + a.y * b.y;
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float dot(float4 a, float4 b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static float length(float2 v) => sqrt(dot(v, v));
        public static float length(float3 v) => sqrt(dot(v, v));
        public static float lengthsq(float3 v) => dot(v, v);
        public static float distance(float3 a, float3 b) => length(b - a);
        public static float3 lerp(float3 a, float3 b, float t) => a + (b - a) * t;

        /// <summary>v scaled to length 1; like the package, a zero vector gives NaN components (use normalizesafe to avoid that).</summary>
        public static float2 normalize(float2 v) => v * (1f / length(v));
        public static float3 normalize(float3 v) => v * (1f / length(v));
        public static float4 normalize(float4 v) => v * (1f / sqrt(dot(v, v)));

        public static float3 normalizesafe(float3 v, float3 defaultValue = default)
        {
            float len = length(v);
            return len > 1e-18f ? v / len : defaultValue;
        }
    }
}
