using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Builds actors from the actor table; a player-rank row becomes a Player.
    /// </summary>
    public class ActorFactory : SingletonObj<ActorFactory>
    {
        public Actor CreateActor(int actorId, int x, int y)
        {
            var csv = CsvManager.Instance.GetCsvActor(actorId);
            if (csv == null)
            {
                Debug.LogError($"no actor {actorId}");
                return null;
            }
            var actor = csv.rank == CsvActor.Rank.Player ? new Player() : new Actor();
            actor.Init(csv, x, y);
            SingletonObj<ActorManager>.I.AddActor(actor);
            return actor;
        }
    }
}
