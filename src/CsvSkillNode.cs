namespace Dradavio
{
    /// <summary>
    /// Row of Csv/SkillNode. id = basic_id * 10 + quality; node_type is (int)EnumNodeType.
    /// </summary>
    public class CsvSkillNode
    {
        public int id;
        public int basic_id;
        public int quality; // 0..3
        public int node_type;
        public int organ; // CsvSkillNodeEffect id, 0 for none
        public int entry; // (int)EnumSkillType
        public int attacklogic;
        public EnumBeamLinkType link_type;
        public int beam_id;
        public int buff_id;
        public EnumBuffType buff_type;
        public int areaeffect_id;
        public int aura_id;
        public NodeEvent trigger_event; // event triggers: the event they answer
        public float interval; // seconds, 0 for no timer
        public float range;
        public float duration; // seconds
        public int damage;
        public int max_layer;
        public float fan_angle;
        public float link_range;
        public int child_count;
        public int recycle_cell;
        public int actor_id; // the actor a summon or supplies node makes
        public float roll; // random spread of the rolled stats, 0.1 = +-10%
        /// <summary>
        /// Shape of the areas a buff node makes (AreaSkill.AreaShape); empty is Circle.
        /// </summary>
        public AreaShape area_shape;
        private string nameKey;
        private string descKey;
        public string name { get => nameKey.Localize(); set => nameKey = value; }
        public string desc { get => descKey.Localize(); set => descKey = value; }
    }
}
