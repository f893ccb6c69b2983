// Stand-in for Unity's math types (UnityEngine.Matrix4x4): a plain 4x4 matrix (column vectors, m<row><column>) so the game's code can run without the engine.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
            m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
            m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
            m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
        }

        public static Matrix4x4 identity => new Matrix4x4(new Vector4(1f, 0f, 0f, 0f), new Vector4(0f, 1f, 0f, 0f), new Vector4(0f, 0f, 1f, 0f), new Vector4(0f, 0f, 0f, 1f));
        public static Matrix4x4 zero => default;

        public float this[int row, int column]
        {
            get => this[row + column * 4];
            set => this[row + column * 4] = value;
        }

        /// <summary>Element by index in column-major order (index = row + column * 4).</summary>
        public float this[int index]
        {
            get => index switch
            {
                0 => m00, 1 => m10, 2 => m20, 3 => m30,
                4 => m01, 5 => m11, 6 => m21, 7 => m31,
                8 => m02, 9 => m12, 10 => m22, 11 => m32,
                12 => m03, 13 => m13, 14 => m23, 15 => m33,
                _ => throw new IndexOutOfRangeException("Invalid matrix index!"),
            };
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break;
                    case 1: m10 = value; break;
                    case 2: m20 = value; break;
                    case 3: m30 = value; break;
                    case 4: m01 = value; break;
                    case 5: m11 = value; break;
                    case 6: m21 = value; break;
                    case 7: m31 = value; break;
                    case 8: m02 = value; break;
                    case 9: m12 = value; break;
                    case 10: m22 = value; break;
                    case 11: m32 = value; break;
                    case 12: m03 = value; break;
                    case 13: m13 = value; break;
                    case 14: m23 = value; break;
                    case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public Vector4 GetColumn(int index) => new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]);

        /// <summary>Translation, then rotation, then scale applied to a point: M = T * R * S.</summary>
        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3 right = rotation * Vector3.right * scale.x;
            Vector3 up = rotation * Vector3.up * scale.y;
            Vector3 forward = rotation * Vector3.forward * scale.z;
            return new Matrix4x4(
                new Vector4(right.x, right.y, right.z, 0f),
                new Vector4(up.x, up.y, up.z, 0f),
                new Vector4(forward.x, forward.y, forward.z, 0f),
                new Vector4(position.x, position.y, position.z, 1f));
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 result = default;
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    float sum = 0f;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a[row, k] * b[k, column];
                    }
                    result[row, column] = sum;
                }
            }
            return result;
        }

        /// <summary>General inverse by Gauss-Jordan elimination; the zero matrix when singular.</summary>
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int row = 0; row < 4; row++)
                {
                    for (int column = 0; column < 4; column++)
                    {
                        a[row, column] = this[row, column];
                    }
                    a[row, row + 4] = 1.0;
                }
                for (int column = 0; column < 4; column++)
                {
                    int pivot = column;
                    for (int row = column + 1; row < 4; row++)
                    {
                        if (Math.Abs(a[row, column]) > Math.Abs(a[pivot, column]))
                        {
                            pivot = row;
                        }
                    }
                    if (Math.Abs(a[pivot, column]) < 1e-12)
                    {
                        return zero;
                    }
                    for (int k = 0; k < 8; k++)
                    {
                        (a[column, k], a[pivot, k]) = (a[pivot, k], a[column, k]);
                    }
                    double scale = a[column, column];
                    for (int k = 0; k < 8; k++)
                    {
                        a[column, k] /= scale;
                    }
                    for (int row = 0; row < 4; row++)
                    {
                        if (row != column && a[row, column] != 0.0)
                        {
                            double factor = a[row, column];
                            for (int k = 0; k < 8; k++)
                            {
                                a[row, k] -= factor * a[column, k];
                            }
                        }
                    }
                }
                Matrix4x4 result = default;
                for (int row = 0; row < 4; row++)
                {
                    for (int column = 0; column < 4; column++)
                    {
                        result[row, column] = (float)a[row, column + 4];
                    }
                }
                return result;
            }
        }

        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++)
            {
                if (!this[i].Equals(other[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object other) => other is Matrix4x4 m && Equals(m);
        public override int GetHashCode() => HashCode.Combine(GetColumn(0), GetColumn(1), GetColumn(2), GetColumn(3));

        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            string text = "";
            for (int row = 0; row < 4; row++)
            {
                text += this[row, 0].ToString("F5", c) + "\t" + this[row, 1].ToString("F5", c) + "\t"
                    + this[row, 2].ToString("F5", c) + "\t" + this[row, 3].ToString("F5", c) + "\n";
            }
            return text;
        }
    }
}
