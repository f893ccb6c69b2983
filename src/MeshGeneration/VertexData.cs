using Unity.Mathematics;

namespace Prinetix.Swaperoo.MeshGeneration
{
    /// <summary>
    /// The attributes a generator writes for one vertex.
    /// </summary>
    public struct VertexData
    {
        public float3 Position;
        public float3 Normal;
        public float4 Tangent;
        public float2 TexCoord0;
    }
}
