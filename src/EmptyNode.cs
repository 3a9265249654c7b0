namespace Dradavio
{
    /// <summary>
    /// Placeholder in an unused child slot: knows the node owning the slot and the slot index.
    /// </summary>
    public class EmptyNode : SkillNode
    {
        public EmptyNode(SkillNode parent, int index)
        {
            ParentNode = parent;
            ChildIndex = index;
        }

        public override bool IsEmpty() => true;
    }
}
