using UnityEngine;

namespace Dradavio
{
    // Row of Csv/SkillNodeEffect: how an organ object sits on its owner.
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
