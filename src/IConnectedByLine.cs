using UnityEngine;

namespace Dradavio
{
    // Something a SkillNodeLineUnit can join; positions are local to the map the item sits in.
    public interface IConnectedByLine
    {
        // Where lines to the children leave (right edge).
        Vector2 StartPos { get; }
        // Where the line from the parent arrives (left edge).
        Vector2 EndPos { get; }
    }
}
