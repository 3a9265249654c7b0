/*
 * An animator state behaviour whose exit only calls the base StateMachineBehaviour handler.
 */
using UnityEngine;

namespace Dradavio
{

public class AreaGroundEffectBornStateBehaviour : StateMachineBehaviour
{
     public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
     {
         base.OnStateExit(animator, stateInfo, layerIndex);
     }
}
}
