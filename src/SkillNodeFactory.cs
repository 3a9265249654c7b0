/*
 * Creates a skill node for a table id. It looks up the row, picks the node class from node_type,
 * sets id, seed and level count, and then passes the row and a new SRandom built from the seed to
 * SetCsvData, so a given seed always feeds the same random sequence into it.
 */
using Swift;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Builds skill nodes from the skill-node table; the node class follows node_type.
    /// </summary>
    public class SkillNodeFactory : SingletonObj<SkillNodeFactory>
    {
        public SkillNode CreateNode(int id, int seed, int levelCount)
        {
            var csv = CsvManager.Instance.GetCsvSkillNode(id);
            // An unknown id is logged and returns null; the save-loading code skips such nodes.
            if (csv == null)
            {
                Debug.LogError($"no skill node {id}");
                return null;
            }
            // DiffuseTrigger and Aura share one class, and any unlisted type becomes a plain
            // SkillNode.
            SkillNode node = (EnumNodeType)csv.node_type switch
            {
                EnumNodeType.Brain => new BrainNode(),
                EnumNodeType.Trigger => new IntervalTriggerNode(),
                EnumNodeType.EventTrigger => new EventTriggerNode(),
                EnumNodeType.DiffuseTrigger or EnumNodeType.Aura => new DiffuseTriggerNode(),
                EnumNodeType.Beam => new BeamEffectNode(),
                EnumNodeType.Buff => new BuffEffectNode(),
                EnumNodeType.Melee => new MeleeEffectNode(),
                EnumNodeType.Summon => new SummonEffectNode(),
                EnumNodeType.Ray => new RayEffectNode(),
                EnumNodeType.Supplies => new SuppliesEffectNode(),
                _ => new SkillNode(),
            };
            node.ID = id;
            node.RandomSeed = seed;
            node.LevelCount = levelCount;
            node.SetCsvData(csv, new SRandom(seed));
            return node;
        }
    }
}
