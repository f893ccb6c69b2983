using Unity.Burst;
using Unity.Jobs;

namespace Prinetix.Swaperoo.MeshGeneration
{
    /// <summary>
    /// Runs a generator over its JobLength indices, writing into the stream.
    /// </summary>
    [BurstCompile(FloatPrecision.Standard, FloatMode.Fast)]
    public struct MeshJob<TGenerator, TStream> : IJobParallelFor
        where TGenerator : struct, IMeshGenerator
        where TStream : struct, IMeshStream
    {
        public TGenerator Generator;
        public TStream Stream;

        /// <summary>
        /// Schedules one Execute per index of the generator's JobLength, in batches of
        /// innerloopBatchCount.
        /// </summary>
        public JobHandle Schedule(int innerloopBatchCount, JobHandle dependency)
        {
            return IJobParallelForExtensions.Schedule(this, Generator.JobLength, innerloopBatchCount, dependency);
        }

        public void Execute(int index)
        {
            Generator.Execute(index, Stream);
        }
    }
}
