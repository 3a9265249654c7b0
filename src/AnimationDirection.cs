namespace AnimationDradavio
{
    /// <summary>
    /// Facing of an actor's animation set.
    /// </summary>
    public static class AnimationDirection
    {
        public const string Front = "front";
        public const string Left = "left";
        public const string Right = "right";
    }
}
