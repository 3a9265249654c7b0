namespace AnimationDradavio
{
    /// <summary>
    /// Keys of the flag table passed to AnimationStatesManager.SetMachineState.
    /// </summary>
    public static class AnimationStateAddFlag
    {
        /// <summary>
        /// The state plays on while the game is frozen.
        /// </summary>
        public const string IgnoreFreeze = "ignorefreeze";
    }
}
