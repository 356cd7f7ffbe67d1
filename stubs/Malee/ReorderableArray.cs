// Stand-in for Malee's ReorderableList: ReorderableArray<T> (a list with Length) and [Reorderable].
using System;
using System.Collections.Generic;

namespace Malee
{
    [Serializable]
    public class ReorderableArray<T> : List<T>
    {
        public int Length => Count;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReorderableAttribute : UnityEngine.PropertyAttribute { }
}
