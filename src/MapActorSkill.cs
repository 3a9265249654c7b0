namespace Dradavio
{
    /// <summary>
    /// An active skill an actor carries on the map (shown by the skill icons).
    /// </summary>
    public class MapActorSkill
    {
        public int ID;
        public string Icon;
    }
}
