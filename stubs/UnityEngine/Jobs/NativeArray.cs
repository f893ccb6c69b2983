// Stand-in for Unity's native containers (Unity.Collections): a NativeArray is a plain managed buffer so the
// game's job code can run without the engine. Element types without references live in a byte buffer, which
// lets Reinterpret, GetSubArray, mesh data and texture data share memory as they do in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4 }

    public enum NativeArrayOptions { UninitializedMemory = 0, ClearMemory = 1 }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class WriteOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute { }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        private static readonly bool Blittable = !RuntimeHelpers.IsReferenceOrContainsReferences<T>();
        private static readonly int Size = Blittable ? Unsafe.SizeOf<T>() : 0;

        // Exactly one of the two buffers is set: raw bytes (offset in bytes) or managed elements (offset in elements).
        private byte[] raw;
        private T[] managed;
        private int offset;
        private int length;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            raw = Blittable ? new byte[length * Size] : null;
            managed = Blittable ? null : new T[length];
            offset = 0;
            this.length = length;
        }

        public NativeArray(T[] array, Allocator allocator) : this(array.Length, allocator)
        {
            CopyFrom(array);
        }

        /// <summary>A view on existing bytes (mesh data, texture data).</summary>
        internal NativeArray(byte[] bytes, int byteOffset, int length)
        {
            if (!Blittable) throw new InvalidOperationException($"{typeof(T)} cannot live in raw memory.");
            raw = bytes;
            managed = null;
            offset = byteOffset;
            this.length = length;
        }

        public int Length => length;
        public bool IsCreated => raw != null || managed != null;

        public T this[int index]
        {
            get
            {
                Check(index);
                return managed != null ? managed[offset + index] : MemoryMarshal.Read<T>(raw.AsSpan(offset + index * Size, Size));
            }
            set
            {
                Check(index);
                if (managed != null) managed[offset + index] = value;
                else MemoryMarshal.Write(raw.AsSpan(offset + index * Size, Size), in value);
            }
        }

        private void Check(int index)
        {
            if (!IsCreated) throw new ObjectDisposedException("NativeArray", "The NativeArray has been deallocated or was never created.");
            if ((uint)index >= (uint)length) throw new IndexOutOfRangeException($"Index {index} is out of range of '{length}' Length.");
        }

        public void Dispose()
        {
            if (!IsCreated) throw new ObjectDisposedException("NativeArray", "The NativeArray has already been deallocated.");
            raw = null;
            managed = null;
            length = 0;
        }

        public T[] ToArray()
        {
            var result = new T[length];
            CopyTo(result);
            return result;
        }

        public void CopyTo(T[] array)
        {
            for (int i = 0; i < length; i++) array[i] = this[i];
        }

        public void CopyFrom(T[] array)
        {
            if (array.Length != length) throw new ArgumentException("Source and destination lengths differ.");
            for (int i = 0; i < length; i++) this[i] = array[i];
        }

        public void CopyFrom(NativeArray<T> array)
        {
            if (array.Length != length) throw new ArgumentException("Source and destination lengths differ.");
            for (int i = 0; i < length; i++) this[i] = array[i];
        }

        public NativeArray<T> GetSubArray(int start, int length)
        {
            if (start < 0 || length < 0 || start + length > this.length) throw new ArgumentOutOfRangeException(nameof(start));
            var sub = this;
            sub.offset = offset + (managed != null ? start : start * Size);
            sub.length = length;
            return sub;
        }

        public NativeArray<U> Reinterpret<U>() where U : struct => Reinterpret<U>(Size);

        public NativeArray<U> Reinterpret<U>(int expectedTypeSize) where U : struct
        {
            if (raw == null) throw new InvalidOperationException($"{typeof(T)} cannot be reinterpreted.");
            if (expectedTypeSize != Size) throw new InvalidOperationException($"Type {typeof(T)} is {Size} bytes, not {expectedTypeSize}.");
            int newSize = Unsafe.SizeOf<U>();
            if (length * Size % newSize != 0) throw new InvalidOperationException($"Length does not fit into {typeof(U)}.");
            return new NativeArray<U>(raw, offset, length * Size / newSize);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < length; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableContainerSafetyRestrictionAttribute : Attribute { }
}
