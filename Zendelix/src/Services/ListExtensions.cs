/*
 * Inserts when index is at most Count; a larger index appends instead.
 */
using System.Collections.Generic;

namespace Zendelix.Services
{
    public static class ListExtensions
    {
        public static void InsertOrAdd<T>(this List<T> list,int index, T element)
        {
            if (list.Count >= index) list.Insert(index, element);
            else list.Add(element);
        }
    }
}
