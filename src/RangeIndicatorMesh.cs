/*
 * Rebuilds a flat, fan-shaped mesh every frame to show how far a range reaches around a point
 * before obstacles cut it off. Three jobs are chained. One fills evenly spaced horizontal
 * spherecast commands, a batch spherecast runs them, and a mesh job turns each hit or miss into a
 * rim vertex joined to a center vertex. The main thread then waits for the chain and applies the
 * written mesh data. Subclasses only supply the range and the spherecast thickness.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using Prinetix.Swaperoo.MeshGeneration;
using Unity.Collections;
using Unity.Jobs;
using Unity.Burst;
using Unity.Mathematics;
using float2 = Unity.Mathematics.float2;
using float3 = Unity.Mathematics.float3;
using float4 = Unity.Mathematics.float4;

namespace Prinetix.Swaperoo
{
    public abstract class RangeIndicatorMesh : MonoBehaviour
    {
        [SerializeField] private MeshFilter meshFilter;
        [SerializeField] private Transform raycastOriginOverride;
        /// <summary>
        /// This is the number of spherecasts, rim vertices and triangles; it is read only in Start
        /// to size the native arrays, so changing it later does not resize them.
        /// </summary>
        [SerializeField] private int raycastResolution = 512;
        [SerializeField] private LayerMask obstructionLayers = (1 << 7);

        private Mesh mesh;
        /// <summary>
        /// Persistent native arrays are reused by the jobs every frame and must be disposed by
        /// hand, which OnDestroy does.
        /// </summary>
        private NativeArray<SpherecastCommand> spherecastCommands;
        private NativeArray<RaycastHit> spherecastHits;

        protected abstract float raycastThickness { get; }
        protected abstract float range { get; }

        private void Start()
        {
            // A Mesh created in code is not freed with the object, so OnDestroy destroys it
            // explicitly.
            mesh = new()
            {
                name = "Generated Mesh"
            };

            meshFilter.mesh = mesh;

            spherecastCommands = new(raycastResolution, Allocator.Persistent);
            spherecastHits = new(raycastResolution, Allocator.Persistent);
        }

        private void OnDestroy()
        {
            Destroy(mesh);
            // IsCreated covers the object being destroyed before Start has allocated the arrays.
            if (spherecastCommands.IsCreated)
                spherecastCommands.Dispose();
            if (spherecastHits.IsCreated)
                spherecastHits.Dispose();
        }

        protected virtual void Update()
        {
            BuildMesh();
        }

        private void BuildMesh()
        {
            // Mesh positions are offsets from this origin, flattened to y = 0.
            Vector3 origin = transform.position;
            if (raycastOriginOverride)
                origin = raycastOriginOverride.position;

            var queryParams = new QueryParameters()
            {
                layerMask = obstructionLayers
            };

            var setupSpherecastsJob = new SetupSpherecastsJob()
            {
                Resolution = raycastResolution,
                Origin = origin,
                Radius = raycastThickness,
                Range = range,
                SpherecastCommands = spherecastCommands,
                QueryParameters = queryParams
            };

            // A batch size of 1 makes each command its own work item, and the chain starts with no
            // dependency.
            JobHandle spherecastSetupJobHandle = setupSpherecastsJob.Schedule(
                spherecastCommands.Length,
                1,
                default
            );

            // The spherecasts depend on the setup job, so they only read fully written commands.
            JobHandle spherecastJobHandle = SpherecastCommand.ScheduleBatch(
                spherecastCommands,
                spherecastHits,
                1,
                spherecastSetupJobHandle
            );

            // One writable mesh data block is allocated each frame and handed back to the mesh by
            // ApplyAndDisposeWritableMeshData below.
            Mesh.MeshDataArray meshDataArray = Mesh.AllocateWritableMeshData(1);

            Mesh.MeshData data = meshDataArray[0];

            // The generator reads both arrays: hits for blocked directions, and the commands'
            // direction and distance for misses.
            var generator = new RangeIndicatorMeshGenerator()
            {
                Origin = origin,
                Range = range,
                SpherecastCommands = spherecastCommands,
                SpherecastHits = spherecastHits
            };

            MultiStream stream = default;
            stream.Setup(
                data,
                generator.Bounds,
                generator.VertexCount,
                generator.IndexCount
            );

            // Initialize runs on the main thread because it writes the center vertex and sets
            // mesh.bounds on the Mesh itself.
            generator.Initialize(stream, mesh);

            var meshJob = new MeshJob<RangeIndicatorMeshGenerator, MultiStream>()
            {
                Generator = generator,
                Stream = stream
            };

            // The mesh job depends on the spherecast handle, so it only reads finished hits.
            JobHandle meshJobHandle = meshJob.Schedule(
                1,
                spherecastJobHandle
            );

            // Completing here keeps the whole build inside one Update, and it must come before
            // applying the mesh data, which the jobs write until then.
            meshJobHandle.Complete();

            Mesh.ApplyAndDisposeWritableMeshData(meshDataArray, mesh);
        }

        /// <summary>
        /// Fills one command per index and spreads the directions evenly around the horizontal
        /// circle: the angle is 2π / Resolution × index, starting along +X. With Resolution 4,
        /// index 1 gives π/2 and the direction (0, 0, 1). Each cast starts at Origin, uses Radius
        /// and the layer mask, and reaches Range.
        /// </summary>
        [BurstCompile(FloatPrecision.Standard, FloatMode.Fast)]
        private struct SetupSpherecastsJob : IJobParallelFor
        {
            public int Resolution;

            public float3 Origin;
            public float Radius;
            public float Range;

            public QueryParameters QueryParameters;

            [WriteOnly] public NativeArray<SpherecastCommand> SpherecastCommands;

            public void Execute(int index)
            {
                var angle = 2.0f * math.PI / Resolution * index;
                var direction = new float3()
                {
                    x = math.cos(angle),
                    y = 0,
                    z = math.sin(angle)
                };

                SpherecastCommands[index] = new SpherecastCommand(
                    Origin,
                    Radius,
                    direction,
                    QueryParameters,
                    Range
                );
            }
        }

        /// <summary>
        /// Writes vertex 0 at the center and one rim vertex per spherecast, plus one triangle per
        /// spherecast joining the center to two neighbouring rim vertices. For 512 casts that is
        /// 513 vertices and 1536 indices.
        /// </summary>
        [BurstCompile(FloatPrecision.Standard, FloatMode.Fast)]
        private struct RangeIndicatorMeshGenerator : IMeshGenerator
        {
            public float3 Origin;
            public float Range;

            [ReadOnly] public NativeArray<SpherecastCommand> SpherecastCommands;
            [ReadOnly] public NativeArray<RaycastHit> SpherecastHits;

            public int VertexCount => SpherecastCommands.Length + 1;
            public int IndexCount => SpherecastCommands.Length * 3;

            public int JobLength => SpherecastCommands.Length;

            /// <summary>
            /// The bounds are centered on zero, flat in Y and span twice the range on X and Z, so a
            /// range of 5 gives a 10 × 0 × 10 box.
            /// </summary>
            public Bounds Bounds => new(Vector3.zero, new(Range * 2f, 0, Range * 2f));

            public void Initialize<TStream>(TStream stream, Mesh mesh) where TStream : struct, IMeshStream
            {
                var vertex = new VertexData()
                {
                    Position = float3.zero,
                    Normal = math.up(),
                    Tangent = math.float4(1f, 0f, 0f, -1),
                    TexCoord0 = float2.zero
                };
                stream.SetVertexData(0, vertex);

                mesh.bounds = Bounds;
            }

            public void Execute<TStream>(int index, TStream stream) where TStream : struct, IMeshStream
            {
                var vertex = new VertexData();
                var dist = new float2 { x = 1, y = 1 };

                // A zero collider instance ID marks a spherecast that hit nothing.
                if (SpherecastHits[index].colliderInstanceID != 0)
                {
                    // A hit places the vertex at the hit point relative to the origin, and dist
                    // becomes hit distance over range in both components.
                    vertex.Position = (float3)SpherecastHits[index].point - Origin;
                    vertex.Position.y = 0;
                    dist = SpherecastHits[index].distance / Range;
                }
                else
                {
                    // A miss places the vertex at the full cast distance along its direction, and
                    // dist stays at 1.
                    vertex.Position = SpherecastCommands[index].direction * SpherecastCommands[index].distance;
                }

                vertex.Normal = math.up();
                vertex.Tangent.xw = math.float2(1f, -1f);
                // UVs point along the vertex's horizontal direction and scale with the reached
                // fraction times 0.5, so they lie within a circle of radius 0.5 around zero; a hit
                // at half range gives a length of 0.25.
                vertex.TexCoord0 = math.normalize(vertex.Position).xz * dist * .5f;

                stream.SetVertexData(index + 1, vertex);

                // Rim vertex index + 1 is joined to the next rim vertex, and the last one wraps
                // back to vertex 1 to close the fan. With 512 casts, index 511 gives the triangle
                // (0, 1, 512).
                int nextIndex = index + 2;
                if (index == JobLength - 1)
                    nextIndex = 1;

                stream.SetTriangleIndices(index, math.int3(0, nextIndex, index + 1));
            }
        }
    }
}
