// Working replacement for the Swift framework's MU: math helpers.
namespace Swift
{
    public static class MU
    {
        // v capped at max.
        public static int SetMax(int v, int max) => v > max ? max : v;
    }
}
