using UnityEngine;

namespace Dradavio
{
    // The scene object of a beam, drawn between two transforms.
    public class BeamObj : MonoBehaviour
    {
        public Transform m_start;
        public Transform m_end;
    }
}
