/*
 * Counts frames and unscaled seconds each Update; once half a second has gathered, it writes the
 * average rate to the text and restarts both counts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Shows the frame rate, averaged over half a second.
    /// </summary>
    public class FPSMonitor : MonoBehaviour
    {
        [SerializeField] private Text FpsText;

        private float time;
        private int frames;

        private void Update()
        {
            time += Time.unscaledDeltaTime;
            frames++;
            if (time >= 0.5f)
            {
                // For example, 31 frames over 0.52 s gives 59.6, shown as "FPS 60".
                FpsText.text = "FPS " + Mathf.RoundToInt(frames / time);
                time = 0;
                frames = 0;
            }
        }
    }
}
