using UnityEngine;

namespace Dradavio
{
    // The per-battle counter group of the combat HUD.
    public class BladderCounterGroup : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }
    }
}
