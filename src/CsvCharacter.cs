namespace Dradavio
{
    /// <summary>
    /// Row of Csv/Character: a playable character and the actor it plays as.
    /// </summary>
    public class CsvCharacter
    {
        public int id;
        public int actorid;
        public bool unlock;
        private string nameKey;
        public string name { get => nameKey.Localize(); set => nameKey = value; }
    }
}
