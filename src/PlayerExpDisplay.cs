using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    // The experience bar of the combat HUD. The player model holds no experience yet, so the bar stays
    // empty; the level-up picks still waiting are shown beside it.
    public class PlayerExpDisplay : MonoBehaviour
    {
        [SerializeField] private Image ExpFill;
        [SerializeField] private Text ExpText;

        public void ShowData()
        {
            var player = Player.GetPlayer();
            ExpFill.fillAmount = 0;
            ExpText.text = player == null || player.LevelUpSkillNodeSelectChance <= 0 ? "" : "+" + player.LevelUpSkillNodeSelectChance;
        }
    }
}
