// Stand-in for Unity's native containers (Unity.Collections): a NativeArray is a plain managed buffer so the
// game's job code can run without the engine. Element types without references live in a byte buffer, which
// lets mesh data and texture data share memory as they do in Unity.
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

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < length; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
