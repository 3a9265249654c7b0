using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    // The player's HP bar of the combat HUD; follows the player every frame once shown.
    public class PlayerHPDisplay : MonoBehaviour
    {
        [SerializeField] private Image HPFill;
        [SerializeField] private Text HPText;

        private Player player;

        public void ShowData()
        {
            player = Player.GetPlayer();
            Refresh();
        }

        private void Update()
        {
            Refresh();
        }

        private void Refresh()
        {
            if (player == null)
            {
                return;
            }
            HPFill.fillAmount = player.GetHPScale;
            HPText.text = player.HP + "/" + player.MaxHP;
        }
    }
}
