namespace AnimationDradavio
{
    /// <summary>
    /// Moments in a clip that animation events announce (see ActorAnimationStateEventBroadcast).
    /// </summary>
    public enum AnimationMotionEvent
    {
        NotifySkillCal,
    }
}
