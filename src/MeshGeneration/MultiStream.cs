using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;

namespace Prinetix.Swaperoo.MeshGeneration
{
    /// <summary>
    /// Writes each vertex attribute to its own vertex stream: position 0, normal 1, tangent 2,
    /// first UV set 3. Indices are 32-bit in a single sub-mesh.
    /// </summary>
    public struct MultiStream : IMeshStream
    {
        private NativeArray<float3> positions;
        private NativeArray<float3> normals;
        private NativeArray<float4> tangents;
        private NativeArray<float2> texCoords0;
        private NativeArray<int> triangleIndices;

        /// <summary>
        /// Lays out the mesh data's buffers for the given counts and keeps views onto them; the
        /// bounds go to the sub-mesh so they are not recalculated.
        /// </summary>
        public void Setup(Mesh.MeshData meshData, Bounds bounds, int vertexCount, int indexCount)
        {
            var descriptor = new NativeArray<VertexAttributeDescriptor>(4, Allocator.Temp);
            descriptor[0] = new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3, 0);
            descriptor[1] = new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3, 1);
            descriptor[2] = new VertexAttributeDescriptor(VertexAttribute.Tangent, VertexAttributeFormat.Float32, 4, 2);
            descriptor[3] = new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2, 3);
            meshData.SetVertexBufferParams(vertexCount, descriptor);
            descriptor.Dispose();

            meshData.SetIndexBufferParams(indexCount, IndexFormat.UInt32);

            meshData.subMeshCount = 1;
            meshData.SetSubMesh(0, new SubMeshDescriptor(0, indexCount)
            {
                bounds = bounds,
                vertexCount = vertexCount
            }, MeshUpdateFlags.DontRecalculateBounds);

            positions = meshData.GetVertexData<float3>(0);
            normals = meshData.GetVertexData<float3>(1);
            tangents = meshData.GetVertexData<float4>(2);
            texCoords0 = meshData.GetVertexData<float2>(3);
            triangleIndices = meshData.GetIndexData<int>();
        }

        public void SetVertexData(int index, VertexData vertex)
        {
            positions[index] = vertex.Position;
            normals[index] = vertex.Normal;
            tangents[index] = vertex.Tangent;
            texCoords0[index] = vertex.TexCoord0;
        }

        public void SetTriangleIndices(int index, int3 triangle)
        {
            triangleIndices[index * 3] = triangle.x;
            triangleIndices[index * 3 + 1] = triangle.y;
            triangleIndices[index * 3 + 2] = triangle.z;
        }
    }
}
