// Working replacement for the Swift framework's FC: small collection helpers.
using System;
using System.Collections.Generic;

namespace Swift
{
    public static class FC
    {
        /// <summary>
        /// -1 when not found.
        /// </summary>
        public static int IndexOf<T>(T[] arr, T item, int startIndex = 0) => Array.IndexOf(arr, item, startIndex);

        public static List<T> Select<T>(IEnumerable<T> src, Func<T, bool> filter)
        {
            var list = new List<T>();
            foreach (var x in src)
            {
                if (filter(x)) list.Add(x);
            }
            return list;
        }

        public static void Travel<T>(this IEnumerable<T> src, Action<T> f)
        {
            foreach (var x in src)
            {
                f(x);
            }
        }

        public static T GetRandomOne<T>(IList<T> list, SRandom random) => list[random.Next(list.Count)];

        public static string CreateUID() => Guid.NewGuid().ToString("N");
    }
}
