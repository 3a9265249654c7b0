namespace Dradavio
{
    /// <summary>
    /// A helpful buff (goes on allies): its owner moves faster by value while it lasts.
    /// </summary>
    public class GainBuff : ActorBuff
    {
        public override void OnAttach() => Owner.MoveSpeed *= 1 + CsvActorBuff.value;

        public override void OnDetach() => Owner.MoveSpeed /= 1 + CsvActorBuff.value;
    }
}
