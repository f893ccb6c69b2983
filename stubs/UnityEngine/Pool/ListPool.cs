// Stand-in for Unity's collection pools (UnityEngine.Pool): collections are reused from a plain stack.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        private static readonly Stack<TCollection> Free = new Stack<TCollection>();

        public static TCollection Get() => Free.Count > 0 ? Free.Pop() : new TCollection();

        /// <summary>Clears the collection and keeps it for the next Get.</summary>
        public static void Release(TCollection toRelease)
        {
            if (Free.Contains(toRelease))
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            toRelease.Clear();
            Free.Push(toRelease);
        }
    }

    public class ListPool<T> : CollectionPool<List<T>, T> { }
}
