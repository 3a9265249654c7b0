namespace Dradavio
{
    // Row of Csv/Potion.
    public class CsvPotion
    {
        public int tid;
        public PotionType type;
        public string icon;
    }
}
