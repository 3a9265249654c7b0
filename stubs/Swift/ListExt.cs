// Working replacement for the Swift framework's list extensions (SwiftSort, AddWithoutDuplicated).
using System;
using System.Collections.Generic;

namespace Swift
{
    public static class ListExt
    {
        /// <summary>
        /// Stable in-place insertion sort; an item moves only past items that compare greater (> 0),
        /// so a comparer that returns just 1 or 0 still sorts. Returns the list.
        /// </summary>
        public static List<T> SwiftSort<T>(this List<T> list, Func<T, T, int> compare)
        {
            for (int i = 1; i < list.Count; i++)
            {
                var x = list[i];
                int j = i - 1;
                while (j >= 0 && compare(list[j], x) > 0)
                {
                    list[j + 1] = list[j];
                    j--;
                }
                list[j + 1] = x;
            }
            return list;
        }

        /// <summary>
        /// Ascending by key (each key computed once), stable. Returns the list.
        /// </summary>
        public static List<T> SwiftSort<T>(this List<T> list, Func<T, int> key)
        {
            var pairs = list.ConvertAll(x => (k: key(x), v: x));
            pairs.SwiftSort((a, b) => a.k.CompareTo(b.k));
            for (int i = 0; i < list.Count; i++)
            {
                list[i] = pairs[i].v;
            }
            return list;
        }

        public static void AddWithoutDuplicated<T>(this List<T> list, T item)
        {
            if (!list.Contains(item)) list.Add(item);
        }
    }
}
