/*
 * Holds an index into a fixed array, which PageUp and PageDown move by one step and then either
 * stop at the ends or wrap around.
 */
using System;

namespace Dradavio
{
    /// <summary>
    /// Steps through a fixed list of values; each step reports the new value (the constructor does not).
    /// </summary>
    public class PageUpDown<T>
    {
        private readonly T[] values;
        private readonly Action<T> onSet;
        private readonly bool loop;
        private int index;

        public PageUpDown(T[] values, Action<T> onSet, bool loop, T initial)
        {
            this.values = values;
            this.onSet = onSet;
            this.loop = loop;
            // If the initial value is not in the array, IndexOf returns -1 and the index starts at
            // 0.
            index = Math.Max(0, Array.IndexOf(values, initial));
        }

        public void PageUp() => Step(1);

        public void PageDown() => Step(-1);

        private void Step(int d)
        {
            int i = index + d;
            // Without loop, a step past either end does nothing and reports nothing. With loop and
            // length 3, stepping down from index 0 gives (-1 + 3) % 3 = 2.
            if (i < 0 || i >= values.Length)
            {
                if (!loop)
                {
                    return;
                }
                i = (i + values.Length) % values.Length;
            }
            index = i;
            onSet?.Invoke(values[index]);
        }
    }
}
