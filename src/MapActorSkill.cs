namespace Dradavio
{
    // An active skill an actor carries on the map (shown by the skill icons).
    public class MapActorSkill
    {
        public int ID;
        public string Icon;
    }
}
