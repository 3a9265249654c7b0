namespace Dradavio
{
    /// <summary>
    /// A slow: its owner moves slower by value (a fraction) while it lasts; it does no damage.
    /// </summary>
    public class MoveSpeedDown : AbnormalBuff
    {
        public override void OnAttach() => Owner.MoveSpeed *= 1 - CsvActorBuff.value;

        public override void OnDetach() => Owner.MoveSpeed /= 1 - CsvActorBuff.value;

        protected override void Tick()
        {
        }
    }
}
