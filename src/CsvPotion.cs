namespace Dradavio
{
    // Row of Csv/Potion.
    public class CsvPotion
    {
        public int tid;
        public PotionType type;
        public string icon;
        public int value; // HP healed (Red) or shell restored (Blue)
        private string nameKey;
        public string name { get => nameKey.Localize(); set => nameKey = value; }
    }
}
