using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// The scene object of a beam, drawn between two transforms (it sits in their middle).
    /// </summary>
    public class BeamObj : MonoBehaviour
    {
        public Transform m_start;
        public Transform m_end;

        void LateUpdate()
        {
            if (m_start != null && m_end != null) transform.position = (m_start.position + m_end.position) / 2;
        }

        protected override string DumpState() => m_start == null || m_end == null ? null : $"{m_start.name} -> {m_end.name}";
    }
}
