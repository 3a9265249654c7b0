namespace Dradavio
{
    /// <summary>
    /// A stack of potions of one table row.
    /// </summary>
    public class Potion
    {
        public CsvPotion Csv { get; }
        public int Count { get; set; }

        public Potion(CsvPotion csv, int count)
        {
            Csv = csv;
            Count = count;
        }
    }
}
