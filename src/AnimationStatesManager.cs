using System.Collections.Generic;
using UnityEngine;

namespace AnimationDradavio
{
    /// <summary>
    /// Animator state machines by owner uid.
    /// </summary>
    public class AnimationStatesManager
    {
        private static AnimationStatesManager ins;
        public static AnimationStatesManager Ins => ins ??= new AnimationStatesManager();

        private readonly Dictionary<string, AnimatorMachine> machines = new Dictionary<string, AnimatorMachine>();

        /// <summary>
        /// Adds a machine of type T to go, driving the Animator found in go's children.
        /// </summary>
        public void CreatMachine<T>(string uid, GameObject go) where T : AnimatorMachine
        {
            var machine = go.AddComponent<T>();
            machine.Init(uid, go.GetComponentInChildren<Animator>());
            machines[uid] = machine;
        }

        public void SetMachineState(string uid, string state, Dictionary<string, object> flags)
        {
            if (machines.TryGetValue(uid, out var machine) && machine != null)
            {
                machine.SetState(state, flags);
            }
        }

        public void RemoveMachie(string uid)
        {
            machines.Remove(uid);
        }
    }
}
