namespace Dradavio
{
    /// <summary>
    /// Side of an actor; actors of different teams are enemies.
    /// </summary>
    public class Team
    {
        public static readonly Team Player = new Team(0);
        public static readonly Team Enemy = new Team(1);

        public int ID { get; }

        public Team(int id)
        {
            ID = id;
        }

        public bool IsEnemyEach(Team other) => other != null && other.ID != ID;
    }
}
