using System;

namespace EnumExt
{
    public static class Utils
    {
        /// <summary>
        /// All members of T in declaration order.
        /// </summary>
        public static T[] EnumArray<T>() where T : struct, Enum
        {
            return (T[])Enum.GetValues(typeof(T));
        }
    }
}
