namespace Dradavio
{
    // Row of Csv/Character: a playable character and the actor it plays as.
    public class CsvCharacter
    {
        public int id;
        public int actorid;
        public bool unlock;
        private string nameKey;
        public string name { get => nameKey.Localize(); set => nameKey = value; }
    }
}
