using UnityEngine;

namespace Dradavio
{
    // Two looks of one switch: OnObj while on, OffObj while off.
    public class ImageSwitch : MonoBehaviour
    {
        [SerializeField] private GameObject OnObj;
        [SerializeField] private GameObject OffObj;

        private void Awake()
        {
            SetSwitch(false);
        }

        public void SetSwitch(bool on)
        {
            OnObj.SetActive(on);
            OffObj.SetActive(!on);
        }
    }
}
