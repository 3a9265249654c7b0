/*
 * Relays the animator's death-state entry and exit to the AreaUnitEffect on the same object. The
 * unit found on entry is stored and reused on exit.
 */
using UnityEngine;

namespace Dradavio
{

public class AreaUnitEffectDeathStateBehaviour : StateMachineBehaviour
{
    AreaUnitEffect unit;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        unit = animator.transform.GetComponent<AreaUnitEffect>();
        unit.DeathEnter();
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        unit.DeathEnd();
    }
}
}
