using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Something a SkillNodeLineUnit can join; positions are local to the map the item sits in.
    /// </summary>
    public interface IConnectedByLine
    {
        /// <summary>
        /// Where lines to the children leave (right edge).
        /// </summary>
        Vector2 StartPos { get; }
        /// <summary>
        /// Where the line from the parent arrives (left edge).
        /// </summary>
        Vector2 EndPos { get; }
    }
}
