/*
 * Redraws the HP fill, HP text and shell text from the current player whenever the event hub
 * reports the player losing HP or shell. ShowData can also be called directly to set the starting
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// The player's HP bar and shell of the combat HUD; follows the player's HP and shell losses.
    /// </summary>
    public class PlayerHPDisplay : MonoBehaviour
    {
        [SerializeField] private Image HPFill;
        [SerializeField] private Text HPText;
        [SerializeField] private Text ShellText;

        void Awake()
        {
            // Subscribed in Awake and removed in OnDestroy, so a destroyed display leaves no
            // handlers on the hub.
            SingletonObj<EventHub>.I.OnActorLoseHP += OnActorLoseHP;
            SingletonObj<EventHub>.I.OnPlayerLoseShell += OnPlayerLoseShell;
        }

        void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnActorLoseHP -= OnActorLoseHP;
            SingletonObj<EventHub>.I.OnPlayerLoseShell -= OnPlayerLoseShell;
        }

        private void OnActorLoseHP(Actor actor, int hp)
        {
            // The event fires for any actor, but only the player's loss triggers a redraw.
            if (actor == Player.GetPlayer()) ShowData();
        }

        private void OnPlayerLoseShell(int shell) => ShowData();

        public void ShowData()
        {
            var player = Player.GetPlayer();
            if (player == null) return;
            HPFill.fillAmount = player.GetHPScale;
            HPText.text = player.HP + "/" + player.MaxHP;
            // A shell of zero or less shows as empty text.
            ShellText.text = player.Shell > 0 ? player.Shell.ToString() : "";
        }
    }
}
