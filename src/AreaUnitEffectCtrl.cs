/*
 * An empty MonoBehaviour component that adds no behaviour.
 */
using Dradavio;
using UnityEngine;

namespace Dradavio
{
    public class AreaUnitEffectCtrl : MonoBehaviour
    {

    }
}
