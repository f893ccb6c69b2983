// Stand-in for Unity's Mesh (UnityEngine) and its writable mesh-data API (UnityEngine.Rendering): vertex and
// index records with real bounds, normals and tangents, and mesh data applied by reading the written vertex
// layout, so the game's mesh generators can run without the engine.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Collections;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }

    [Flags]
    public enum MeshUpdateFlags
    {
        Default = 0,
        DontValidateIndices = 1,
        DontResetBoneBounds = 2,
        DontNotifyMeshUsers = 4,
        DontRecalculateBounds = 8
    }

    public enum VertexAttribute
    {
        Position, Normal, Tangent, Color, TexCoord0, TexCoord1, TexCoord2, TexCoord3, TexCoord4, TexCoord5, TexCoord6,
        TexCoord7, BlendWeight, BlendIndices
    }

    public enum VertexAttributeFormat { Float32, Float16, UNorm8, SNorm8, UNorm16, SNorm16, UInt8, SInt8, UInt16, SInt16, UInt32, SInt32 }

    public struct VertexAttributeDescriptor
    {
        public VertexAttributeDescriptor(VertexAttribute attribute = VertexAttribute.Position,
            VertexAttributeFormat format = VertexAttributeFormat.Float32, int dimension = 3, int stream = 0)
        {
            this.attribute = attribute;
            this.format = format;
            this.dimension = dimension;
            this.stream = stream;
        }

        public VertexAttribute attribute { get; set; }
        public VertexAttributeFormat format { get; set; }
        public int dimension { get; set; }
        public int stream { get; set; }

        internal int Size => dimension * (format switch
        {
            VertexAttributeFormat.Float32 or VertexAttributeFormat.UInt32 or VertexAttributeFormat.SInt32 => 4,
            VertexAttributeFormat.UNorm8 or VertexAttributeFormat.SNorm8 or VertexAttributeFormat.UInt8 or VertexAttributeFormat.SInt8 => 1,
            _ => 2
        });

        internal float Read(byte[] b, int at) => format switch
        {
            VertexAttributeFormat.Float32 => BitConverter.ToSingle(b, at),
            VertexAttributeFormat.Float16 => (float)BitConverter.ToHalf(b, at),
            VertexAttributeFormat.UNorm8 => b[at] / 255f,
            VertexAttributeFormat.SNorm8 => Math.Max((sbyte)b[at] / 127f, -1f),
            VertexAttributeFormat.UNorm16 => BitConverter.ToUInt16(b, at) / 65535f,
            VertexAttributeFormat.SNorm16 => Math.Max(BitConverter.ToInt16(b, at) / 32767f, -1f),
            VertexAttributeFormat.UInt8 => b[at],
            VertexAttributeFormat.SInt8 => (sbyte)b[at],
            VertexAttributeFormat.UInt16 => BitConverter.ToUInt16(b, at),
            VertexAttributeFormat.SInt16 => BitConverter.ToInt16(b, at),
            VertexAttributeFormat.UInt32 => BitConverter.ToUInt32(b, at),
            _ => BitConverter.ToInt32(b, at)
        };
    }

    public struct SubMeshDescriptor
    {
        public SubMeshDescriptor(int indexStart, int indexCount, MeshTopology topology = MeshTopology.Triangles)
        {
            this.indexStart = indexStart;
            this.indexCount = indexCount;
            this.topology = topology;
            baseVertex = 0;
            firstVertex = 0;
            vertexCount = 0;
            bounds = default;
        }

        public int indexStart { get; set; }
        public int indexCount { get; set; }
        public MeshTopology topology { get; set; }
        public int baseVertex { get; set; }
        public int firstVertex { get; set; }
        public int vertexCount { get; set; }
        public Bounds bounds { get; set; }
    }
}

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = Array.Empty<Vector3>();
        private Vector3[] m_Normals = Array.Empty<Vector3>();
        private Vector4[] m_Tangents = Array.Empty<Vector4>();
        private Color[] m_Colors = Array.Empty<Color>();
        private readonly Vector2[][] m_UVs = new Vector2[8][];
        private int[] m_Indices = Array.Empty<int>();
        private List<SubMeshDescriptor> m_SubMeshes = new List<SubMeshDescriptor> { new SubMeshDescriptor(0, 0) };

        public Mesh() { }

        public Bounds bounds { get; set; }
        public IndexFormat indexFormat { get; set; }

        private static T[] Copy<T>(T[] a) => a == null ? Array.Empty<T>() : (T[])a.Clone();

        public Vector3[] vertices { get => Copy(m_Vertices); set => m_Vertices = Copy(value); }
        public Vector3[] normals { get => Copy(m_Normals); set => m_Normals = Copy(value); }
        public Vector4[] tangents { get => Copy(m_Tangents); set => m_Tangents = Copy(value); }
        public Color[] colors { get => Copy(m_Colors); set => m_Colors = Copy(value); }
        public Vector2[] uv { get => Copy(m_UVs[0]); set => m_UVs[0] = Copy(value); }

        /// <summary>The triangles of all sub-meshes; setting makes it one sub-mesh.</summary>
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                for (int i = 0; i < m_SubMeshes.Count; i++) all.AddRange(GetIndices(i));
                return all.ToArray();
            }
            set
            {
                subMeshCount = 1;
                SetIndices(value, MeshTopology.Triangles, 0);
            }
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                while (m_SubMeshes.Count > Math.Max(0, value)) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new SubMeshDescriptor(m_Indices.Length, 0));
            }
        }

        public void SetVertices(List<Vector3> inVertices) => m_Vertices = inVertices.ToArray();
        public void SetNormals(List<Vector3> inNormals) => m_Normals = inNormals.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs) => m_UVs[channel] = uvs.ToArray();

        public SubMeshDescriptor GetSubMesh(int index) => m_SubMeshes[index];

        public void SetSubMeshes(SubMeshDescriptor[] desc, MeshUpdateFlags flags = MeshUpdateFlags.Default) =>
            SetSubMeshes(new List<SubMeshDescriptor>(desc), flags);

        public void SetSubMeshes(List<SubMeshDescriptor> desc, MeshUpdateFlags flags = MeshUpdateFlags.Default)
        {
            m_SubMeshes = new List<SubMeshDescriptor>(desc);
            // Descriptors are stored as given: their bounds, firstVertex and vertexCount are not
            // filled in and no index is checked, whereas Unity computes those fields unless
            // DontRecalculateBounds is set.
            if ((flags & MeshUpdateFlags.DontRecalculateBounds) == 0) RecalculateBounds();
        }

        public int[] GetTriangles(int submesh) => GetIndices(submesh);

        public int[] GetIndices(int submesh)
        {
            SubMeshDescriptor d = m_SubMeshes[submesh];
            var result = new int[d.indexCount];
            for (int i = 0; i < result.Length; i++) result[i] = m_Indices[d.indexStart + i] + d.baseVertex;
            return result;
        }

        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds = true, int baseVertex = 0) =>
            SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh, calculateBounds, baseVertex);

        /// <summary>Replaces one sub-mesh's indices; the index buffer is rebuilt with the sub-meshes in order.</summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0)
        {
            // Only the sub-mesh index is checked here: indices past the vertex count, or too large
            // for a UInt16 indexFormat, are stored as given, whereas Unity rejects them with an
            // error.
            if (submesh < 0 || submesh >= m_SubMeshes.Count)
            {
                Debug.LogError($"Failed setting triangles. Submesh index {submesh} is out of bounds.");
                return;
            }
            var parts = new List<int[]>();
            for (int i = 0; i < m_SubMeshes.Count; i++) parts.Add(i == submesh ? Copy(indices) : GetIndices(i));
            var all = new List<int>();
            for (int i = 0; i < parts.Count; i++)
            {
                var d = m_SubMeshes[i];
                d.indexStart = all.Count;
                d.indexCount = parts[i].Length;
                if (i == submesh) d.topology = topology;
                d.baseVertex = i == submesh ? baseVertex : 0;
                foreach (int index in parts[i]) all.Add(index - d.baseVertex);
                m_SubMeshes[i] = d;
            }
            m_Indices = all.ToArray();
            if (calculateBounds) RecalculateBounds();
        }

        /// <summary>
        /// keepVertexLayout is ignored because this mesh keeps no vertex layout, whereas Unity with
        /// true keeps the attribute formats for the next fill.
        /// </summary>
        public void Clear(bool keepVertexLayout = true)
        {
            m_Vertices = Array.Empty<Vector3>();
            m_Normals = Array.Empty<Vector3>();
            m_Tangents = Array.Empty<Vector4>();
            m_Colors = Array.Empty<Color>();
            Array.Clear(m_UVs);
            m_Indices = Array.Empty<int>();
            m_SubMeshes = new List<SubMeshDescriptor> { new SubMeshDescriptor(0, 0) };
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = default;
                return;
            }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        private IEnumerable<(int a, int b, int c)> Triangles()
        {
            for (int s = 0; s < m_SubMeshes.Count; s++)
            {
                if (m_SubMeshes[s].topology != MeshTopology.Triangles) continue;
                int[] t = GetIndices(s);
                for (int i = 0; i + 2 < t.Length; i += 3) yield return (t[i], t[i + 1], t[i + 2]);
            }
        }

        /// <summary>Area-weighted face normals summed per vertex.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var (a, b, c) in Triangles())
            {
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        /// <summary>Buffers written through MeshData before they are applied to a mesh.</summary>
        internal sealed class DataStore
        {
            public int vertexCount;
            public VertexAttributeDescriptor[] layout = Array.Empty<VertexAttributeDescriptor>();
            public byte[][] streams = new byte[4][];
            public IndexFormat indexFormat;
            public byte[] indices = Array.Empty<byte>();
            public List<SubMeshDescriptor> subMeshes = new List<SubMeshDescriptor>();
            public List<MeshUpdateFlags> subMeshFlags = new List<MeshUpdateFlags>();
        }

        public struct MeshData
        {
            internal readonly DataStore store;

            internal MeshData(DataStore store) => this.store = store;

            public void SetVertexBufferParams(int vertexCount, NativeArray<VertexAttributeDescriptor> attributes) =>
                SetVertexBufferParams(vertexCount, attributes.ToArray());

            public void SetVertexBufferParams(int vertexCount, params VertexAttributeDescriptor[] attributes)
            {
                store.vertexCount = vertexCount;
                store.layout = (VertexAttributeDescriptor[])attributes.Clone();
                for (int s = 0; s < store.streams.Length; s++) store.streams[s] = new byte[Stride(s) * vertexCount];
            }

            internal int Stride(int stream)
            {
                int stride = 0;
                foreach (var a in store.layout) if (a.stream == stream) stride += a.Size;
                return stride;
            }

            public NativeArray<T> GetVertexData<T>(int stream = 0) where T : struct =>
                new NativeArray<T>(store.streams[stream], 0, store.streams[stream].Length / Unsafe.SizeOf<T>());

            public void SetIndexBufferParams(int indexCount, IndexFormat format)
            {
                store.indexFormat = format;
                store.indices = new byte[indexCount * (format == IndexFormat.UInt16 ? 2 : 4)];
            }

            public NativeArray<T> GetIndexData<T>() where T : struct =>
                new NativeArray<T>(store.indices, 0, store.indices.Length / Unsafe.SizeOf<T>());

            public int subMeshCount
            {
                get => store.subMeshes.Count;
                set
                {
                    while (store.subMeshes.Count > value)
                    {
                        store.subMeshes.RemoveAt(store.subMeshes.Count - 1);
                        store.subMeshFlags.RemoveAt(store.subMeshFlags.Count - 1);
                    }
                    while (store.subMeshes.Count < value)
                    {
                        store.subMeshes.Add(default);
                        store.subMeshFlags.Add(MeshUpdateFlags.Default);
                    }
                }
            }

            public void SetSubMesh(int index, SubMeshDescriptor desc, MeshUpdateFlags flags = MeshUpdateFlags.Default)
            {
                store.subMeshes[index] = desc;
                store.subMeshFlags[index] = flags;
            }
        }

        public struct MeshDataArray : IDisposable
        {
            internal DataStore[] stores;

            public int Length => stores?.Length ?? 0;

            public MeshData this[int index] => new MeshData(stores[index]);

            public void Dispose() => stores = null;
        }

        public static MeshDataArray AllocateWritableMeshData(int meshCount)
        {
            var array = new MeshDataArray { stores = new DataStore[meshCount] };
            for (int i = 0; i < meshCount; i++) array.stores[i] = new DataStore();
            return array;
        }

        public static void ApplyAndDisposeWritableMeshData(MeshDataArray data, Mesh mesh, MeshUpdateFlags flags = MeshUpdateFlags.Default) =>
            ApplyAndDisposeWritableMeshData(data, new[] { mesh }, flags);

        public static void ApplyAndDisposeWritableMeshData(MeshDataArray data, Mesh[] meshes, MeshUpdateFlags flags = MeshUpdateFlags.Default)
        {
            if (data.stores == null) throw new ObjectDisposedException(nameof(MeshDataArray));
            if (meshes.Length != data.Length) throw new ArgumentException("Mesh count does not match the mesh data count.");
            for (int i = 0; i < meshes.Length; i++) meshes[i].Apply(data[i], flags);
            // Only the copy passed in is cleared, so the caller's MeshDataArray still holds its
            // buffers afterwards, whereas in Unity it is disposed and any further use throws.
            data.Dispose();
        }

        /// <summary>Reads positions, normals, tangents, colours and UVs out of the written streams by their layout.</summary>
        private void Apply(MeshData data, MeshUpdateFlags flags)
        {
            DataStore s = data.store;
            int n = s.vertexCount;
            Bounds kept = bounds;
            Clear();
            bounds = kept;
            var offsets = new int[s.streams.Length];
            foreach (var a in s.layout)
            {
                int offset = offsets[a.stream], stride = data.Stride(a.stream), size = a.Size / a.dimension;
                offsets[a.stream] += a.Size;
                var values = new Vector4[n];
                for (int v = 0; v < n; v++)
                    for (int c = 0; c < a.dimension && c < 4; c++)
                        values[v][c] = a.Read(s.streams[a.stream], v * stride + offset + c * size);
                switch (a.attribute)
                {
                    case VertexAttribute.Position: m_Vertices = Array.ConvertAll(values, x => (Vector3)x); break;
                    case VertexAttribute.Normal: m_Normals = Array.ConvertAll(values, x => (Vector3)x); break;
                    case VertexAttribute.Tangent: m_Tangents = values; break;
                    case VertexAttribute.Color: m_Colors = Array.ConvertAll(values, Material.ToColor); break;
                    case >= VertexAttribute.TexCoord0 and <= VertexAttribute.TexCoord7:
                        m_UVs[a.attribute - VertexAttribute.TexCoord0] = Array.ConvertAll(values, x => (Vector2)x);
                        break;
                }
            }
            bool small = s.indexFormat == IndexFormat.UInt16;
            m_Indices = new int[s.indices.Length / (small ? 2 : 4)];
            for (int i = 0; i < m_Indices.Length; i++)
                m_Indices[i] = small ? BitConverter.ToUInt16(s.indices, i * 2) : BitConverter.ToInt32(s.indices, i * 4);
            indexFormat = s.indexFormat;
            m_SubMeshes = new List<SubMeshDescriptor>(s.subMeshes);
            // The flags argument is not read, and only the whole-mesh bounds are recomputed;
            // sub-mesh bounds, firstVertex and vertexCount stay as written, whereas Unity computes
            // them for each sub-mesh set without DontRecalculateBounds.
            if (s.subMeshFlags.Exists(f => (f & MeshUpdateFlags.DontRecalculateBounds) == 0)) RecalculateBounds();
        }
    }
}
