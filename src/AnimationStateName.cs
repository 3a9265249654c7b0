/*
 * Holds Die, the animator state name "die", as a shared compile-time constant.
 */
namespace AnimationDradavio
{
    public static class AnimationStateName
    {
        public const string Die = "die";
    }
}
