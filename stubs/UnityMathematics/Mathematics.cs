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

        public static readonly float2 zero = default;

        public static float2 operator *(float2 a, float2 b) => new float2(a.x * b.x, a.y * b.y);
        public static float2 operator *(float2 a, float b) => new float2(a.x * b, a.y * b);

        public static implicit operator float2(float v) => new float2(v, v);

        /// <summary>
        /// Compares with float.Equals, so NaN components count as equal here and in the other float
        /// types. Unity.Mathematics compares with ==, which finds NaN unequal.
        /// </summary>
        public bool Equals(float2 other) => x.Equals(other.x) && y.Equals(other.y);
        public override bool Equals(object other) => other is float2 v && Equals(v);
        /// <summary>
        /// HashCode.Combine gives hash values that change from one process to the next, here and in
        /// the other types. Unity.Mathematics hashes the component bits to the same value in every
        /// run.
        /// </summary>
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

        public static readonly float3 zero = default;

        public float2 xz { get => new float2(x, z); set { x = value.x; z = value.y; } }

        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator *(float3 a, float b) => new float3(a.x * b, a.y * b, a.z * b);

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

        public float2 xw { get => new float2(x, w); set { x = value.x; w = value.y; } }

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
        public static float4 float4(float x, float y, float z, float w) => new float4(x, y, z, w);
        public static int3 int3(int x, int y, int z) => new int3(x, y, z);

        public static float3 up() => new float3(0f, 1f, 0f);

        public static float sin(float x) => (float)Math.Sin(x);
        public static float cos(float x) => (float)Math.Cos(x);
        public static float sqrt(float x) => (float)Math.Sqrt(x);

        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static float length(float3 v) => sqrt(dot(v, v));

        /// <summary>v scaled to length 1; like the package, a zero vector gives NaN components.</summary>
        public static float3 normalize(float3 v) => v * (1f / length(v));
    }
}
