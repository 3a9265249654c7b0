namespace Dradavio
{
    // Placeholder in an unused child slot: knows the node owning the slot and the slot index.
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
