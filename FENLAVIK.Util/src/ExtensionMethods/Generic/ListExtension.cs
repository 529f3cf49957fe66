/*
 * Removes items from the front of a list in place and returns them in their original order.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.ExtensionMethods.Generic {
    public static class ListExtension {
        public static IEnumerable<T> RemoveRange<T>(this IList<T> list, int count) {
            // Clamps the count to the list size: 5 on 3 items removes 3, and zero or negative
            // removes nothing.
            int rangeCount = Math.Min(list.Count, count);
            List<T> removed = new List<T>();
            for (int i = 0; i < rangeCount; i++) {
                removed.Add(list[0]);
                list.RemoveAt(0);
            }
            return removed as IEnumerable<T>;
        }
    }
}
