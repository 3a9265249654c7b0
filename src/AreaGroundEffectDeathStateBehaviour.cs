/*
 * When the animator leaves this state, it calls EndEffect on the nearest AreaEffect on the
 * animator's object or its parents.
 */
using UnityEngine;

namespace Dradavio
{

public class AreaGroundEffectDeathStateBehaviour : StateMachineBehaviour
{
     public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
     {
         animator.transform.GetComponentInParent<AreaEffect>().EndEffect();
     }
}
}
