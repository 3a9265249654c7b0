namespace Dradavio
{
    /// <summary>
    /// Row of Csv/WeightSkillOrgan, keyed by the node's basic_id: whether it must be unlocked.
    /// </summary>
    public class CsvWeightSkillOrgan
    {
        public int id;
        public bool need_unlock;
    }
}
