using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public static class UIUtils
    {
        /// <summary>
        /// Effect tint: the per-node alpha in auto mode, else the global effect colour.
        /// </summary>
        public static Color GetAlpha(IAlphaAjust obj, SkillNode node)
        {
            var data = GameData.GetData();
            return data == null ? Color.white : data.GetAlpha(node);
        }

        /// <summary>
        /// Links the buttons in a row: left/right go to the neighbours, wrapping when loop. Explicit links are
        /// the only way to chain a row in Unity, so mode only says how the caller wanted it (Automatic here).
        /// </summary>
        public static void SetButtonLinearNavigation(Navigation.Mode mode, bool loop, params Selectable[] buttons)
        {
            int n = buttons.Length;
            for (int i = 0; i < n; i++)
            {
                var nav = buttons[i].navigation;
                nav.mode = Navigation.Mode.Explicit;
                nav.selectOnLeft = i > 0 ? buttons[i - 1] : loop ? buttons[n - 1] : null;
                nav.selectOnRight = i < n - 1 ? buttons[i + 1] : loop ? buttons[0] : null;
                buttons[i].navigation = nav;
            }
        }
    }
}
