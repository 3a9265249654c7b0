using System.Collections.Generic;

namespace Dradavio
{
    // The live beams and areas of the battle.
    public class SkillManager : SingletonObj<SkillManager>
    {
        public List<BeamSkill> Beams { get; } = new List<BeamSkill>();
        public List<AreaSkill> AreaSkills { get; } = new List<AreaSkill>();

        public void AddBeam(BeamSkill beam)
        {
            Beams.Add(beam);
        }

        public void RemoveBeamSkill(BeamSkill beam)
        {
            if (!Beams.Remove(beam)) return;
            SingletonObj<EventHub>.I.NotifyRemoveBeam(beam);
        }

        public void AddAreaSkill(AreaSkill skill)
        {
            AreaSkills.Add(skill);
        }

        public void RemoveAreaSkill(AreaSkill skill)
        {
            AreaSkills.Remove(skill);
        }

        // Beams that ran out are removed.
        public void OnUpdate(float dt)
        {
            foreach (var beam in Beams.ToArray())
            {
                if (!beam.OnUpdate(dt)) RemoveBeamSkill(beam);
            }
        }
    }
}
