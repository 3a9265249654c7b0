namespace AnimationDradavio
{
    // Facing of an actor's animation set.
    public static class AnimationDirection
    {
        public const string Front = "front";
        public const string Left = "left";
        public const string Right = "right";
    }
}
