namespace Dradavio
{
    /// <summary>
    /// Row of Csv/Potion.
    /// </summary>
    public class CsvPotion
    {
        public int tid;
        public PotionType type;
        public string icon;
    }
}
