using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// The per-battle counter group of the combat HUD.
    /// </summary>
    public class BladderCounterGroup : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }
    }
}
