// Stand-in for Unity.Collections: NativeArray<T> over a managed array, its allocator and option enums, and the
// job-safety attributes (which do nothing here). Not Unity's code; written from the game's calls.
using System;

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp,
        TempJob
    }

    public enum NativeArrayOptions
    {
        ClearMemory
    }

    public struct NativeArray<T> where T : struct
    {
        T[] m_Array;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            m_Array = new T[length];
        }

        public T this[int index]
        {
            get { return m_Array[index]; }
            set { m_Array[index] = value; }
        }

        public int Length
        {
            get { return m_Array.Length; }
        }

        public void Dispose()
        {
            m_Array = null;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute
    {
    }
}
