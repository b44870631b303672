/*
 * Extension test treating a null collection the same as one holding no items.
 */
using System.Collections.Generic;

namespace JellyTools.Extensions
{
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }
    }
}
