using System;

namespace EnumExt
{
    public static class Utils
    {
        // All members of T in declaration order.
        public static T[] EnumArray<T>() where T : struct, Enum
        {
            return (T[])Enum.GetValues(typeof(T));
        }
    }
}
