using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// The experience bar of the combat HUD (toward the next level-up pick) with the picks earned beside it;
    /// follows the deaths of actors.
    /// </summary>
    public class PlayerExpDisplay : MonoBehaviour
    {
        [SerializeField] private Image ExpFill;
        [SerializeField] private Text ExpText;

        void Awake()
        {
            SingletonObj<EventHub>.I.OnActorDied += OnActorDied;
        }

        void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnActorDied -= OnActorDied;
        }

        private void OnActorDied(Actor actor, Actor killer, SkillNode node) => ShowData();

        public void ShowData()
        {
            var player = Player.GetPlayer();
            if (player == null) return;
            ExpFill.fillAmount = (float)player.Exp / ActorManager.ExpPerLevel;
            ExpText.text = player.LevelUpSkillNodeSelectChance <= 0 ? "" : "+" + player.LevelUpSkillNodeSelectChance;
        }
    }
}
