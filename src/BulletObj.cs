using UnityEngine;

namespace Dradavio
{
    // The scene object of a bullet.
    public class BulletObj : MonoBehaviour
    {
    }
}
