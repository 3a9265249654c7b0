using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Row of Csv/SkillNodeEffect: how an organ object sits on its owner.
    /// </summary>
    public class CsvSkillNodeEffect
    {
        public int id;
        public string prefab;
        public Vector2 OffSet;
        public int layer_back;
        public int layer_front;
        public int layer_left;
    }
}
