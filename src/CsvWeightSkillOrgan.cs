namespace Dradavio
{
    // Row of Csv/WeightSkillOrgan, keyed by the node's basic_id: whether it must be unlocked.
    public class CsvWeightSkillOrgan
    {
        public int id;
        public bool need_unlock;
    }
}
