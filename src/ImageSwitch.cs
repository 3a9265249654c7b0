using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Two looks of one switch: OnObj while on, OffObj while off (off until set).
    /// </summary>
    public class ImageSwitch : MonoBehaviour
    {
        [SerializeField] private GameObject OnObj;
        [SerializeField] private GameObject OffObj;

        private bool on;

        /// <summary>
        /// A switch set while its object was still inactive keeps that state.
        /// </summary>
        private void Awake()
        {
            SetSwitch(on);
        }

        public void SetSwitch(bool on)
        {
            this.on = on;
            OnObj.SetActive(on);
            OffObj.SetActive(!on);
        }
    }
}
