/*
 * Lays out one pooled SkillNodeIcon per skill node in a fixed-column grid, and recolours or marks
 * those icons to show drag and selection feedback. SetPool must be called first: Setup and Refresh
 * take icons from that pool and treat its Parent as the scroll content. Refresh releases every
 * icon it made earlier, then rebuilds them in list order, so icons[i] always shows Datas[i]. The
 * Show… methods then walk those same icons and ask SkillNodeEx how each icon's node relates to the
 * given node or slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// The node inventory grid: one SkillNodeIcon per node, 3 per row, content child i = node i.
    /// </summary>
    public class SkillNodeInventoryScroll : MonoBehaviour
    {
        private const float GapX = 112f, GapY = 112f;

        /// <summary>
        /// Icons are taken from this pool and returned to it, and its Parent is resized and
        /// scrolled as the grid's content; it stays null until SetPool runs.
        /// </summary>
        private SkillNodeIcon.Pool pool;
        private readonly List<SkillNodeIcon> icons = new List<SkillNodeIcon>();

        public Action<SkillNodeIcon> Action_OnSetData;
        /// <summary>
        /// Holds a copy of the list last given to Refresh, so later changes to the caller's list
        /// don't shift icon indices.
        /// </summary>
        public List<SkillNode> Datas { get; private set; } = new List<SkillNode>();

        public void SetPool(SkillNodeIcon.Pool pool)
        {
            this.pool = pool;
        }

        public void ReleaseAllInventorySkillNodeIcons()
        {
            foreach (var icon in icons)
            {
                // Every icon goes back to the pool before the list is cleared; this is why Refresh
                // can be called repeatedly without leaking icons.
                pool.Release(icon);
            }
            icons.Clear();
        }

        /// <summary>
        /// Fills from scratch, scrolled to the top.
        /// </summary>
        public void Setup(List<SkillNode> nodes)
        {
            Refresh(nodes);
            // Setup resets the content's anchoredPosition to zero, while Refresh alone leaves it
            // where the user scrolled.
            if (pool.Parent is RectTransform content)
                content.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Refills keeping the scroll position.
        /// </summary>
        public void Refresh(List<SkillNode> nodes)
        {
            ReleaseAllInventorySkillNodeIcons();
            // The copy is taken before the loop, so passing Datas itself back into Refresh is
            // harmless.
            Datas = new List<SkillNode>(nodes);
            int cols = UISkillWorkshop.SkillNodeIconXCount;
            for (int i = 0; i < Datas.Count; i++)
            {
                var icon = pool.Get();
                icon.Initialize();
                icon.ShowData(Datas[i], SkillNodeIcon.Mode.Inventory);
                // Positions are cell centres with y growing downward: with 3 columns, node 4 sits
                // in column 1, row 1, at x = 1.5 * 112 = 168 and y = -1.5 * 112 = -168.
                icon.SetPosition((i % cols + 0.5f) * GapX, -(i / cols + 0.5f) * GapY);
                icons.Add(icon);
                // The hook runs once per icon after it has its data and position, so the owner can
                // attach handlers to the finished icon.
                Action_OnSetData?.Invoke(icon);
            }
            // The height uses the number of rows rounded up: 7 nodes over 3 columns give (7 + 2) /
            // 3 = 3 rows, which is 336 high and 336 wide, and an empty list gives height 0.
            if (pool.Parent is RectTransform rt)
                rt.sizeDelta = new Vector2(cols * GapX, (Datas.Count + cols - 1) / cols * GapY);
        }

        public void SetSkillNodeIconDefault()
        {
            foreach (var icon in icons)
            {
                icon.SetToDefault();
            }
        }

        public void ShowInventorySkillNodeCanConnectToSlot(EmptyNode node)
        {
            foreach (var icon in icons)
            {
                // A ChildCountLimit result is shown as Compatible, the same as Success; every
                // other result marks the icon NotCompatible.
                icon.SetCompatibleState(SkillNodeEx.CanConnect(node.ParentNode, icon.SkillNode, node.ChildIndex) switch
                {
                    ConnectCheck.Success => CompatibleState.Compatible,
                    ConnectCheck.ChildCountLimit => CompatibleState.Compatible,
                    _ => CompatibleState.NotCompatible
                });
            }
        }

        public void ShowSkillNodeIconCompatible(SkillNode node)
        {
            foreach (var icon in icons)
            {
                // A total replacement is Compatible, a replacement that sends something back to
                // the inventory is PartlyCompatible, and anything else is NotCompatible.
                icon.SetCompatibleState(SkillNodeEx.SkillNodeCanReplace(icon.SkillNode, node) switch
                {
                    ReplaceableCheck.TotallyReplaced => CompatibleState.Compatible,
                    ReplaceableCheck.ReplacedToInventory => CompatibleState.PartlyCompatible,
                    _ => CompatibleState.NotCompatible
                });
            }
        }

        public void ShowInventoryIconSelect(SkillNode node, NodeSelState state)
        {
            foreach (var icon in icons)
            {
                // Nodes are matched by reference, and every other icon is reset to Default, so
                // only icons holding that exact node keep the state.
                icon.SetSelState(icon.SkillNode == node ? state : NodeSelState.Default);
            }
        }

        public SkillNodeIcon GetIconAtIndex(int index)
        {
            // Returns null for an out-of-range index instead of throwing.
            return index >= 0 && index < icons.Count ? icons[index] : null;
        }
    }
}
