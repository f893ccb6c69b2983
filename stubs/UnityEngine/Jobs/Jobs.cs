// Stand-in for Unity's job system (Unity.Jobs) and Burst attributes (Unity.Burst): scheduling a job runs it at
// once on the calling thread, so every handle is already complete.
using System;

namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    /// <summary>Jobs run when scheduled, so a handle only stands for work that is already done.</summary>
    public struct JobHandle
    {
        public bool IsCompleted => true;

        public void Complete() { }
    }

    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default)
            where T : struct, IJobParallelFor
        {
            Run(jobData, arrayLength);
            return default;
        }

        public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++) jobData.Execute(i);
        }
    }
}

namespace Unity.Burst
{
    public enum FloatMode { Default = 0, Strict = 1, Deterministic = 2, Fast = 3 }

    public enum FloatPrecision { Standard = 0, High = 1, Medium = 2, Low = 3 }

    /// <summary>Marks code Burst would compile; here it changes nothing.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public sealed class BurstCompileAttribute : Attribute
    {
        public BurstCompileAttribute() { }

        public BurstCompileAttribute(FloatPrecision floatPrecision, FloatMode floatMode)
        {
            FloatPrecision = floatPrecision;
            FloatMode = floatMode;
        }

        public FloatMode FloatMode { get; set; }
        public FloatPrecision FloatPrecision { get; set; }
    }
}
