// Working replacement for the Swift framework's MU: math helpers.
namespace Swift
{
    public static class MU
    {
        /// <summary>
        /// v capped at max.
        /// </summary>
        public static int SetMax(int v, int max) => v > max ? max : v;
    }
}
