using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// The buffs on the player, one line each with its layers; follows the player every frame once shown.
    /// </summary>
    public class PlayerBuffsDisplay : MonoBehaviour
    {
        [SerializeField] private Text BuffsText;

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
            var lines = new List<string>();
            foreach (var buff in player.Buffs)
            {
                string name = buff.CsvActorBuff?.name.Localize() ?? "";
                lines.Add(buff.Layer > 1 ? name + " x" + buff.Layer : name);
            }
            BuffsText.text = string.Join("\n", lines);
        }
    }
}
