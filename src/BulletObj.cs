using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// The scene object of a bullet.
    /// </summary>
    public class BulletObj : MonoBehaviour
    {
    }
}
