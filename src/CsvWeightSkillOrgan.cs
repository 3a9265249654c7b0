namespace Dradavio
{
    // Row of Csv/WeightSkillOrgan, keyed by the node's basic_id: drop weight and whether it must be unlocked.
    public class CsvWeightSkillOrgan
    {
        public int id;
        public int weight;
        public bool need_unlock;
    }
}
