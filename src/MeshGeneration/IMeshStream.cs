using Unity.Mathematics;

namespace Prinetix.Swaperoo.MeshGeneration
{
    /// <summary>
    /// Where a generator writes its vertices and triangles.
    /// </summary>
    public interface IMeshStream
    {
        void SetVertexData(int index, VertexData vertex);
        /// <summary>
        /// Writes triangle number index, i.e. indices 3 * index to 3 * index + 2.
        /// </summary>
        void SetTriangleIndices(int index, int3 triangle);
    }
}
