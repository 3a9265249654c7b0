/*
 * Lays out a skill-node tree as pooled icons, slots and connecting lines on an IDrawSkillNodeMap.
 * DrawSkillNodeMap first releases everything drawn before and asks the head node for grid
 * coordinates. It turns each coordinate into a local position through CalcNodePosition, which
 * depends on the map's DrawMapMode. It then fills the map's icon, slot and line lists and reports
 * the grid extent through out parameters. The Get and Release helpers keep each pool and its list
 * in step: a unit taken from a pool is added to the list, and a release removes it from the list
 * before returning it to the pool.
 */
using Swift;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public static class UISkillWorkshopUtils
    {
        /// <summary>
        /// Horizontal shift added to every node in MainMap mode, in pixels.
        /// </summary>
        public static readonly float MapModeOffset = 104f;
        /// <summary>
        /// Horizontal shift for Drag mode; negative, so dragged maps sit left of where the main map
        /// would put them.
        /// </summary>
        public static readonly float DragModeOffset = -37f;

        /// <summary>
        /// Pixels per grid step for the full-size modes; the y step is negated in CalcNodePosition,
        /// so higher grid rows go further down.
        /// </summary>
        public static readonly float MapNodeGapX = 112f;
        public static readonly float MapNodeGapY = 96f;

        /// <summary>
        /// Smaller grid steps for ComponentInventory mode, matching the half-size icons drawn
        /// there.
        /// </summary>
        public static readonly float InventoryComponentGapX = 32f;
        public static readonly float InventoryComponentGapY = 32f;

        /// <summary>
        /// Applied to slots and icons in ComponentInventory mode; lines there get their own scale
        /// of (1, 0.5, 1) instead.
        /// </summary>
        public static readonly Vector3 InventoryComponentScale = new Vector3(0.5f, 0.5f, 1f);

        /// <summary>
        /// Offsets used by OtherMap mode, so grid cell (0, 0) lands at (282, 20).
        /// </summary>
        public static readonly float ComponentDetailOffsetX = 282f;
        public static readonly float ComponentDetailOffsetY = 20f;

        /// <summary>
        /// maxX, maxY and minY are in grid units, not pixels, and start at the float extremes so
        /// the first drawn node sets them; with an empty layout they keep those extremes.
        /// nodeAction runs for each icon and slotAction for each slot; the brain node triggers
        /// neither.
        /// </summary>
        public static void DrawSkillNodeMap(this IDrawSkillNodeMap map, SkillNode headNode, bool showSlot, out float maxX, out float maxY, out float minY, Action<SkillNodeIcon>? nodeAction = null, Action<SkillNodeSlotUnit>? slotAction = null)
        {
            maxX = float.MinValue;
            minY = float.MaxValue;
            maxY = float.MinValue;

            // Clearing first lets the map be redrawn repeatedly without pooled units piling up in
            // the lists.
            map.ReleaseAllMapItem();

            // Remembers the brain icon so that children whose parent is a BrainNode can connect
            // their line to it.
            BrainNodeUnit? currentHeadIcon = null;

            // Only the main map draws nodes in the default style; every other mode uses the
            // component style.
            SkillNodeIcon.Mode mode = map.DrawMapMode == DrawMapMode.MainMap ? SkillNodeIcon.Mode.Default : SkillNodeIcon.Mode.Component;

            // Groups of entries, each carrying a node and its grid coordinates; groups are drawn
            // in array order, and so are the entries within each group.
            List<(SkillNode node, float x, float y)>[] skillArr;

            try
            {
                skillArr = headNode.CalculateSkillMap();
            }
            catch (Exception ex)
            {
                // On a layout failure, the head node's save data and its brain's data (or a null
                // entry) go to the bug reporter. Any exception while reporting is swallowed so the
                // method still returns. The map is left empty, with extents maxX = 1 and minY =
                // maxY = 0.
                try
                {
                    var tsd = SkillNodeSaveData.CreateReserveByNode(headNode);
                    var tb = new WriteBuffer();
                    tb.Write(tsd);

                    var hbrain = headNode.GetBrain();
                    if (hbrain != null)
                    {
                        tb.Write(SkillNodeSaveData.CreateFromHead(hbrain));
                    }
                    else
                    {
                        // A null entry is still written, so the buffer holds two entries whether
                        // or not a brain exists.
                        SkillNodeSaveData data = null;
                        tb.Write(data);
                    }

                    BugReporter.Instance.FrameEndToReport($"node map error debug\n{ex.Message}", ex.StackTrace, tb.Data);
                }
                catch { }

                maxX = 1;
                minY = 0;
                maxY = 0;
                return;
            }

            for (int ii = 0; ii < skillArr.Length; ii++)
            {
                foreach (var d in skillArr[ii])
                {
                    var node = d.node;
                    var x = d.x;
                    var y = d.y;

                    IConnectedByLine thisHead;

                    // The position is computed once, before the type dispatch, so brain, slot and
                    // icon units share the same layout rule.
                    var pos = map.CalcNodePosition(x, y);

                    if (node is BrainNode brainSkillNode)
                    {
                        // The brain icon is a single unit held by the map, not taken from a pool,
                        // so it is never added to a list or released by ReleaseAllMapItem.
                        var headIcon = map.BrainNodeUnit;
                        currentHeadIcon = headIcon;

                        headIcon.ShowData(brainSkillNode);
                        headIcon.SetPosition(pos.x, pos.y);
                        thisHead = headIcon;
                    }
                    else if (node is EmptyNode emptyNode)
                    {
                        // When slots are hidden, empty nodes are skipped completely: no slot, no
                        // line, and no change to the reported extents.
                        if (!showSlot)
                        {
                            continue;
                        }
                        var slot = map.MapSlotPool.Get();
                        slot.Initialize();
                        slot.ShowData(emptyNode);
                        slot.SetPosition(pos.x, pos.y);

                        if (map.DrawMapMode == DrawMapMode.ComponentInventory)
                        {
                            slot.transform.localScale = UISkillWorkshopUtils.InventoryComponentScale;
                        }

                        map.SkillNodeSlotUnits.Add(slot);

                        thisHead = slot;
                        slotAction?.Invoke(slot);
                    }
                    else
                    {
                        var cell = map.MapIconPool.Get();
                        cell.Initialize();
                        cell.ShowData(node, mode);
                        cell.SetPosition(pos.x, pos.y);

                        if (map.DrawMapMode == DrawMapMode.ComponentInventory)
                        {
                            cell.transform.localScale = UISkillWorkshopUtils.InventoryComponentScale;
                        }

                        map.SkillNodeIcons.Add(cell);
                        thisHead = cell;
                        nodeAction?.Invoke(cell);
                    }

                    // Every node except the head gets a line from its own end point to its
                    // parent's start point.
                    if (node != headNode)
                    {

                        IConnectedByLine otherHead = null;

                        // Non-brain parents are looked up among the icons already drawn, so a
                        // parent must come earlier in the layout order than its children.
                        if (node.ParentNode is BrainNode)
                        {
                            otherHead = currentHeadIcon;
                        }
                        else
                        {
                            otherHead = map.SkillNodeIcons.Find(n => n.SkillNode == node.ParentNode);
                        }

                        SkillNodeLineUnit line = map.MapLinePool.Get();
                        line.Initialize();
                        line.SetPosition(thisHead.EndPos, otherHead.StartPos);

                        if (map.DrawMapMode == DrawMapMode.ComponentInventory)
                        {
                            // Only the line's y axis is halved in inventory mode.
                            line.transform.localScale = new Vector3(1f, 0.5f, 1f);
                        }

                        map.SkillNodeLineUnits.Add(line);

                        // Moving the line to the first sibling slot makes it render beneath the
                        // siblings that follow it.
                        line.transform.SetAsFirstSibling();
                    }

                    // Extents track grid coordinates, so callers must scale them themselves if
                    // they need pixel sizes.
                    maxX = Math.Max(maxX, x);
                    maxY = Math.Max(maxY, y);
                    minY = Math.Min(minY, y);
                }
            }
        }

        /// <summary>
        /// Unlike DrawSkillNodeMap, this does not call Initialize on the icon; the caller is
        /// responsible for that.
        /// </summary>
        public static SkillNodeIcon GetMapSkillNodeUnit(this IDrawSkillNodeMap map)
        {
            var cell = map.MapIconPool.Get();
            map.SkillNodeIcons.Add(cell);
            return cell;
        }

        public static void ReleaseAllMapItem(this IDrawSkillNodeMap map)
        {
            map.ReleaseAllSkillNodeUnit();
            map.ReleaseAllSkillNodeSlotUnit();
            map.ReleaseAllSkillNodeLineUnit();
        }

        public static void ReleaseAllSkillNodeUnit(this IDrawSkillNodeMap map)
        {
            // Iterating over an array copy is required because each release removes the unit from
            // the list, and changing a List during foreach throws.
            foreach (var unit in map.SkillNodeIcons.ToArray())
            {
                map.ReleaseSkillNodeUnit(unit);
            }
        }

        /// <summary>
        /// The unit is removed from the list first, then returned to the pool; the pool release
        /// happens even if the unit was not in the list.
        /// </summary>
        public static void ReleaseSkillNodeUnit(this IDrawSkillNodeMap map, SkillNodeIcon unit)
        {
            map.SkillNodeIcons.Remove(unit);
            map.MapIconPool.Release(unit);
        }

        public static SkillNodeSlotUnit GetSkillNodeSlotUnit(this IDrawSkillNodeMap map)
        {
            var cell = map.MapSlotPool.Get();
            map.SkillNodeSlotUnits.Add(cell);
            return cell;
        }

        public static void ReleaseAllSkillNodeSlotUnit(this IDrawSkillNodeMap map)
        {
            foreach (var unit in map.SkillNodeSlotUnits.ToArray())
            {
                map.ReleaseSkillNodeSlotUnit(unit);
            }
        }

        public static void ReleaseSkillNodeSlotUnit(this IDrawSkillNodeMap map, SkillNodeSlotUnit unit)
        {
            map.SkillNodeSlotUnits.Remove(unit);
            map.MapSlotPool.Release(unit);
        }

        public static SkillNodeLineUnit GetSkillNodeLineUnit(this IDrawSkillNodeMap map)
        {
            var cell = map.MapLinePool.Get();
            map.SkillNodeLineUnits.Add(cell);
            return cell;
        }

        public static void ReleaseAllSkillNodeLineUnit(this IDrawSkillNodeMap map)
        {
            foreach (var unit in map.SkillNodeLineUnits.ToArray())
            {
                map.ReleaseSkillNodeLineUnit(unit);
            }
        }

        public static void ReleaseSkillNodeLineUnit(this IDrawSkillNodeMap map, SkillNodeLineUnit unit)
        {
            map.SkillNodeLineUnits.Remove(unit);
            map.MapLinePool.Release(unit);
        }

        /// <summary>
        /// Example: grid (2, 1) gives (328, -96) in MainMap mode and (64, -32) in
        /// ComponentInventory mode. Any mode not listed in the switch yields (0, 0).
        /// </summary>
        public static Vector2 CalcNodePosition(this IDrawSkillNodeMap map, float x, float y)
        {
            float posx = 0f;
            float posy = 0f;

            switch (map.DrawMapMode)
            {
                case DrawMapMode.MainMap:
                    posx = x * MapNodeGapX + MapModeOffset;
                    posy = y * -MapNodeGapY;
                    break;
                case DrawMapMode.OtherMap:
                    posx = x * MapNodeGapX + ComponentDetailOffsetX;
                    posy = y * -MapNodeGapY + ComponentDetailOffsetY;
                    break;
                case DrawMapMode.ComponentInventory:
                    posx = x * InventoryComponentGapX;
                    posy = y * -InventoryComponentGapY;
                    break;
                case DrawMapMode.Drag:
                    posx = x * MapNodeGapX + DragModeOffset;
                    posy = y * -MapNodeGapY;
                    break;
            }
            return new Vector2(posx, posy);
        }
    }
}
