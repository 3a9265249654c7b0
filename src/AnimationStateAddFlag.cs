namespace AnimationDradavio
{
    // Keys of the flag table passed to AnimationStatesManager.SetMachineState.
    public static class AnimationStateAddFlag
    {
        // The state plays on while the game is frozen.
        public const string IgnoreFreeze = "ignorefreeze";
    }
}
