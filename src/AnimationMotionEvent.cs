namespace AnimationDradavio
{
    // Moments in a clip that animation events announce (see ActorAnimationStateEventBroadcast).
    public enum AnimationMotionEvent
    {
        NotifySkillCal,
    }
}
