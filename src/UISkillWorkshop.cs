/*
 * Runs the skill workshop screen. The player edits one brain's node tree here: a pannable map of
 * connected nodes and empty slots, beside two inventories, one of single nodes and one of
 * multi-node components. Mouse input follows the MouseOpState machine, driven through
 * SetMouseOperationState by click and drag callbacks that are wired onto pooled icons. Gamepad
 * input follows GamepadOpState plus GamepadOpTarget, driven through SetGamepadOpState and
 * SetCurrentGamepadOpTarget by hotkeys registered in Awake. Each edit is handed to
 * SkillNodeManager. The map and inventories are then redrawn, and the map is shifted by the old
 * position minus the new one, so the edited spot stays where it was on screen. Update handles edge
 * panning, gamepad panning and the focus masks.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Events;
using Swift;

namespace Dradavio
{
    /// <summary>
    /// Screen controller and IDrawSkillNodeMap host. UISkillWorkshopUtils.DrawSkillNodeMap is given
    /// this object and draws through its pools. The icon, slot and line lists it exposes feed every
    /// highlight pass, hit test and centre search in this class.
    /// </summary>
    public class UISkillWorkshop : UIMain, IDrawSkillNodeMap
    {
        /// <summary>
        /// Parent of the brain tab icons. Awake collects its BrainPageIcon children in hierarchy
        /// order, and that order is the index compared with SkillIndex and used against
        /// Player.Brains.
        /// </summary>
        [SerializeField] private RectTransform BrainTrans;
        /// <summary>
        /// Background drag surface. Its begin and drag callbacks pan WorkshopAreaTrans through
        /// OnBeginDragMapDragLayer and OnDraggingMapDragLayer.
        /// </summary>
        [SerializeField] private MapDragLayer MapDragLayer;
        /// <summary>
        /// WorkshopAreaViewTrans is the visible viewport, and its size feeds RectLimit and
        /// DistanceFromViewCenter. WorkshopAreaTrans is the map content whose anchoredPosition is
        /// panned and clamped, and the map pools parent their items under it. PoolTrans is
        /// published through the static GetPoolTrans.
        /// </summary>
        [SerializeField] private RectTransform WorkshopAreaViewTrans, WorkshopAreaTrans, PoolTrans;
        /// <summary>
        /// Scroll view of the single-node inventory. Gamepad selection scrolls it to keep the
        /// chosen icon visible, and ScrollToHead zeroes its content position after each sort.
        /// </summary>
        [SerializeField] private ScrollRect IconScroll;
        [SerializeField] private RectTransform IconInventoryTrans;
        /// <summary>
        /// Owns the single-node inventory icons. It draws them from inventoryIconPool, and it calls
        /// back into SetSkillNodeIconEvent so each icon it fills gets this class's drag and click
        /// handlers.
        /// </summary>
        [SerializeField] private SkillNodeInventoryScroll SkillNodeInventoryScroll;
        [SerializeField] private ScrollRect ComponentScroll;
        [SerializeField] private RectTransform ComponentInventoryTrans;
        /// <summary>
        /// Container for the three disconnect drop areas. It is activated only while a map node or
        /// map component is being dragged, and hidden again by SetMouseOpStateDefault.
        /// </summary>
        [SerializeField] private GameObject DisconnetcAreaSet;
        /// <summary>
        /// Drop targets shown while dragging from the map. OnEndDragSkillNodeUnit acts on their
        /// Type, and OnDragSkillNodeUnit highlights whichever one is under the pointer.
        /// </summary>
        [SerializeField] private DisconnectArea DisconnectOnlyUnitArea, DisconnectUnitArea, DisconnectComponentArea;
        [SerializeField] private GameObject SkillNodeInventoryObj, ComponentInventoryObj;
        /// <summary>
        /// Copy of the dragged node that follows the pointer. SetDraggingReplaceState tints it on
        /// each drag event to show whether the element under it would accept the drop.
        /// </summary>
        [SerializeField] private PointerFloatingNodeUnit PointerFloating;
        /// <summary>
        /// Gamepad cursor marker. Its world position, converted to screen space, is where
        /// MoveSkillNodeMapByDirection raycasts to find the node or slot under it. It is visible
        /// only while the map is being panned by gamepad.
        /// </summary>
        [SerializeField] private GameObject CursorObj;
        /// <summary>
        /// Hint bar of available operations. Its current flag set, CurOps, is read back by
        /// HideNodeInfo and ShowNodeInfoAndRefreshOps so they can toggle only the detail flags.
        /// </summary>
        [SerializeField] private WorkshopOpTipPanel WorkshopOpTipPanel;
        [SerializeField] private Button InventoryUnitBtn; [SerializeField] private GameObject InventoryUnitSelObj;
        [SerializeField] private Button InventoryComponentBtn; [SerializeField] private GameObject InventoryComponentSelObj;
        /// <summary>
        /// Brain node drawn on the map. It is exposed as BrainNodeUnit for the drawer, and
        /// selecting it sits outside the MouseOpState machine through ShowBrainSelect and
        /// SetBrainDefault.
        /// </summary>
        [SerializeField] private BrainNodeUnit BrainUnit;
        /// <summary>
        /// Tiled background and top and bottom frame images. UpdateBgAndFrameUVAccordingToMap
        /// scrolls their uvRect and positions with the map so the decoration appears to move with
        /// it.
        /// </summary>
        [SerializeField] private RawImage AreaTopImg, AreaBotImg, AreaBgImg;
        /// <summary>
        /// Detail panel. Its activeSelf is the "details shown" flag that nearly every path checks:
        /// ShowNodeInfoIfActive updates it only while open, and the tip bar offers show or hide
        /// detail depending on it.
        /// </summary>
        [SerializeField] private SkillNodeInfoUnit SkillNodeInfoUnit;
        [SerializeField] private Text CellNumText;
        /// <summary>
        /// Outline drawn around a selected or dragged map node and its descendants when they are
        /// handled as a component. It is hidden on every reset to the default mouse state.
        /// </summary>
        [SerializeField] private MapComponentSelectFrame MapComponentSelectFrame;
        [SerializeField] private Button RecycleBtn, DetailOnBtn, DetailOffBtn, CloseBtn;
        /// <summary>
        /// The based-on node panel. It is shown only when the screen opens through
        /// ShowUI(SkillNode), and OnSkillWorkShopLS checks its activeSelf before the gamepad can
        /// focus it.
        /// </summary>
        [SerializeField] private GameObject BasedOnSkillNodeObj;
        [SerializeField] private SkillNodeIcon BasedOnSkillNode;
        [SerializeField] private Button BasedOnSkillBtn;
        [SerializeField] private GameObject BrainWarningObj;
        [SerializeField] private Text BrainWaringText;
        /// <summary>
        /// Animator on the inventory buttons. It takes "node" and "component" triggers when items
        /// arrive, and its state callbacks maintain nodeInventoryAni and componentInventoryAni.
        /// </summary>
        [SerializeField] private Animator IntoInventoryAni;
        [SerializeField] private GameObject NewComponentTipObj;
        /// <summary>
        /// Popup showing how many cells a recycle returned. ShowRecycleCellNum switches it off and
        /// on to restart it, and OnRecycleAniStateExit deactivates it when its state ends.
        /// </summary>
        [SerializeField] private Animator RecycleAni;
        [SerializeField] private Text RecycleAniNumText;
        [SerializeField] private GameObject InventoryAreaSelObj;
        /// <summary>
        /// Hint objects for the brain-switch triggers. Every gamepad target choice sets them: shown
        /// while picking an item, hidden while choosing a replace or connect destination.
        /// </summary>
        [SerializeField] private GameObject[] SwitchBrainHotkeyObjs;
        /// <summary>
        /// Dims the map and brain panel while gamepad focus is in the inventory or on the based-on
        /// node. Update sets it each frame.
        /// </summary>
        [SerializeField] private GameObject PanelUnselectMask;
        /// <summary>
        /// Dims the inventory while gamepad focus is on the map or on the based-on node. Update
        /// sets it each frame.
        /// </summary>
        [SerializeField] private GameObject InventoryUnselectMask;
        /// <summary>
        /// Dims the based-on panel while gamepad focus is on the map or in the inventory. Update
        /// sets it each frame.
        /// </summary>
        [SerializeField] private GameObject BasedOnUnselectNodeMask;
        /// <summary>
        /// Hints for the LB, RB and LS buttons. Update shows them in every gamepad state except
        /// Default and SelectReplaceOrConnectOnMap.
        /// </summary>
        [SerializeField] private GameObject[] PadLBRBLSHotkeyObjs;
        /// <summary>
        /// Gamepad and edge-scroll pan speed, in map units per second, scaled by Time.deltaTime in
        /// MoveSkillNodeMapByDirection. At 300 and a 0.016 s frame the map moves about 4.8 units
        /// per frame along each active axis.
        /// </summary>
        [SerializeField, DisplayName("手柄移动速度")] private float gamepadMoveSpeed = 300f;
        /// <summary>
        /// Seconds the Y or X button must be held to count as a long press. The same value is the
        /// duration of the tip bar's fill animation started when the long press begins.
        /// </summary>
        [SerializeField, DisplayName("额外长按时间")] private float longPressTime = 1.2f;

        /// <summary>
        /// Static handle to PoolTrans, assigned in Awake, so code without a reference to this
        /// screen can reach it. If several instances wake, the last one's transform is kept.
        /// </summary>
        public static RectTransform GetPoolTrans;
        private Button[] inventoryTypeBtns;
        /// <summary>
        /// Brain tabs in hierarchy order. Index i stands for Player.Brains[i], and tabs beyond the
        /// brain count are hidden in ShowBrain.
        /// </summary>
        private BrainPageIcon[] BrainPageIcons;
        /// <summary>
        /// Pointer data placed at the gamepad cursor's screen position and reused for each panning
        /// raycast. It is rebuilt on opening and on resolution change because the screen point
        /// depends on the resolution.
        /// </summary>
        private PointerEventData CursorPointEventData;
        /// <summary>
        /// Pixel size of the background texture. It converts map offsets into UV offsets so the
        /// tiled background scrolls with the map.
        /// </summary>
        private Vector2 areaBgSize;
        /// <summary>
        /// The three drop areas in one array, so a drag can light the one under the pointer and
        /// clear the rest in one loop.
        /// </summary>
        private DisconnectArea[] disconnectAreas;
        private Player Player => Player.GetPlayer();
        /// <summary>
        /// Brain currently being edited, always read from Player.Brains[SkillIndex] in ShowBrain.
        /// Brain effect events are compared against it to decide whether the warning applies.
        /// </summary>
        private BrainNode BrainNode;

        /// <summary>
        /// Index of the brain tab being edited. It is reset to 0 on each opening and wrapped by the
        /// LT and RT handlers.
        /// </summary>
        private int SkillIndex = 0;
        /// <summary>
        /// Clamp for WorkshopAreaTrans.anchoredPosition: Item1 is the minimum x, Item2 the maximum
        /// x, Item3 the maximum y and Item4 the minimum y. ShowSkillWorkshop recomputes it after
        /// each redraw, and SetMapAnchoredPosition applies it.
        /// </summary>
        private (float, float, float, float) RectLimit;
        /// <summary>
        /// Vertical offsets, from the map's y position, of the top and bottom frame images. They
        /// are computed from the drawn rows in ShowSkillWorkshop.
        /// </summary>
        private float TopFrameOffset;
        private float BottomFrameOffset;

        /// <summary>
        /// Inventory tab kind. Its integer values double as indices into inventoryTypeBtns, so
        /// Single must stay first to match the unit button and Component second to match the
        /// component button.
        /// </summary>
        public enum InventoryType
        {
            Single,
            Component,
        }

        protected override void Awake()
        {
            base.Awake();

            // Publishes the pool transform before anything else can ask for it through the static.
            GetPoolTrans = PoolTrans;

            SkillNodeInfoUnit.UpdateHighlight(false);
            SkillNodeInfoUnit.SetWithR(true);

            // Tabs are indexed here once. Their order in the hierarchy defines which brain each
            // one opens through OnClickBrainIcon.
            BrainPageIcons = BrainTrans.GetComponentsInChildren<BrainPageIcon>();
            for (int i = 0; i < BrainPageIcons.Length; i++)
            {
                BrainPageIcon icon = BrainPageIcons[i];
                icon.SetIndex(i);
                icon.Action_OnClickBrainIcon = OnClickBrainIcon;
            }

            // Order only matters for highlighting. OnDragSkillNodeUnit lights the area found under
            // the pointer and turns the other two off.
            disconnectAreas = new DisconnectArea[] { DisconnectOnlyUnitArea, DisconnectUnitArea, DisconnectComponentArea };

            inventoryTypeBtns = new Button[] { InventoryUnitBtn, InventoryComponentBtn };
            InventoryUnitBtn.SetHighlightSignObj(InventoryUnitSelObj);
            InventoryComponentBtn.SetHighlightSignObj(InventoryComponentSelObj);
            // Each tab button sets the inventory type from its array position. The cast from index
            // to InventoryType is why the array order must match the enum order.
            for (int i = 0; i < inventoryTypeBtns.Length; i++)
            {
                // Copies the loop variable, so each click lambda captures its own index rather
                // than the final value of i.
                int index = i;
                inventoryTypeBtns[i].AddClickOp(() =>
                {
                    CurInventoryType = (InventoryType)index;
                    ShowCurrentInventory();
                });
            }

            MapDragLayer.Action_OnBeginDrag = OnBeginDragMapDragLayer;
            MapDragLayer.Action_OnDrag = OnDraggingMapDragLayer;
            // Reads the background texture size once. The UV math in
            // UpdateBgAndFrameUVAccordingToMap divides by it, so the texture must be assigned
            // before Awake.
            areaBgSize = new Vector2(AreaBgImg.texture.width, AreaBgImg.texture.height);

            BrainUnit.Action_OnClickBrainBtn = OnClickBrainBtn;

            // The inventory scroll creates or reuses icons itself, so it is given this callback to
            // attach the drag and click handlers to each icon it fills.
            SkillNodeInventoryScroll.Action_OnSetData = SetSkillNodeIconEvent;

            // Holding the component-op hotkey sets groupOpEnabled, which makes clicks and drags on
            // a map node with children act on that node and its descendants together.
            AddHotkeyOp(HotkeyDefine.SkillNodeComponentOp, OnSetSkillNodeComponentOpState);
            // DirectionMove is wired three ways. The continuous vector pans the map in map states,
            // discrete direction events step the inventory selection, and a long-press repeat
            // every 0.1 s keeps stepping while the stick is held.
            AddHotkeyOp(HotkeyDefine.DirectionMove, OnDirectionMoveOnMap);
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMoveInInventory);
            // Digital move buttons step the inventory selection with unit vectors, which always
            // pass the 0.8 deadzone in OnDirectionMoveInInventory.
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, () => OnDirectionMoveInInventory(Vector2.left), true);
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, () => OnDirectionMoveInInventory(Vector2.right), true);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, () => OnDirectionMoveInInventory(Vector2.up), true);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, () => OnDirectionMoveInInventory(Vector2.down), true);
            AddLongPressV2InputRepeatOp(HotkeyDefine.DirectionMove, 0.1f, OnDirectionMoveInInventory);
            AddHotkeyButtonOp(HotkeyDefine.Escape, ClickEscape, true);
            AddHotkeyButtonOp(HotkeyDefine.Detail, ClickDetailBtn, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillNodeRecycle, ClickRecycleBtn, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopY, OnSkillWorkShopY, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopX, OnSkillWorkShopX, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopA, OnSkillWorkShopA, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopB, OnSkillWorkShopB, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopLB, OnSkillWorkShopLB, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopRB, OnSkillWorkShopRB, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopLT, OnSkillWorkShopLT, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopRT, OnSkillWorkShopRT, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopComponent, OnSkillWorkShopComponent, true);
            AddHotkeyButtonOp(HotkeyDefine.SkillWorkShopLS, OnSkillWorkShopLS, true);
            AddHotkeyOp(HotkeyDefine.RightStick, OnRightStickMovePersistent);
            // Y and X each get three bindings: the normal press handler, a long-press pair (start
            // after the hold begins, action after longPressTime), and a raw state handler that
            // cancels the fill animation on release.
            AddLongPressButtonOp(HotkeyDefine.SkillWorkShopY, longPressTime, OnChangeToLongPressSkillWorkShopY, OnLongPressSkillWorkShopY);
            AddHotkeyOp(HotkeyDefine.SkillWorkShopY, OnHotkeySkillWorkShopY);
            AddLongPressButtonOp(HotkeyDefine.SkillWorkShopX, longPressTime, OnChangeToLongPressSkillWorkShopX, OnLongPressSkillWorkShopX);
            AddHotkeyOp(HotkeyDefine.SkillWorkShopX, OnHotkeySkillWorkShopX);

            RecycleBtn.AddClickOp(ClickRecycleBtn);
            CloseBtn.AddClickOp(ClickEscape);
            DetailOnBtn.AddClickOp(ClickDetailBtn);
            DetailOffBtn.AddClickOp(ClickDetailBtn);

            // Clicking either the panel button or the icon itself selects the based-on node. The
            // icon's click argument is ignored.
            BasedOnSkillBtn.AddClickOp(OnClickBasedOnSkillNode);
            BasedOnSkillNode.Action_OnClickIconBtn = n => OnClickBasedOnSkillNode();

            // Event hub subscriptions. Each one is removed in OnDestroy, and most handlers return
            // early while the screen is inactive.
            SingletonObj<EventHub>.I.OnInputModeChangeTo += OnInputModeChangeTo;
            SingletonObj<EventHub>.I.OnPlayerCellNumUpdated += OnPlayerCellNumUpdated;
            SingletonObj<EventHub>.I.OnBrainUnEffect += OnBrainUnEffect;
            SingletonObj<EventHub>.I.OnBrainReEffect += OnBrainReEffect;
            SingletonObj<EventHub>.I.OnGetSkillNodeInventory += OnNodeInventoryAdd;
            SingletonObj<EventHub>.I.OnGetSkillNodeComponentInventory += OnComponentInventoryAdd;
            SingletonObj<EventHub>.I.OnScreenResolutionChanged += OnScreenResolutionChanged;

            // Map pools parent their items under the map content, so map icons, slots and lines
            // pan together with WorkshopAreaTrans.
            mapIconPool = new SkillNodeIcon.Pool(WorkshopAreaTrans);
            mapSlotPool = new SkillNodeSlotUnit.Pool(WorkshopAreaTrans);
            mapLinePool = new SkillNodeLineUnit.Pool(WorkshopAreaTrans);
            // Inventory pools parent under their own containers, and sibling index within those
            // containers is the visual order the gamepad navigation relies on.
            inventoryIconPool = new SkillNodeIcon.Pool(IconInventoryTrans);
            inventoryComponmentUnitPool = new NodeComponentUnit.Pool(ComponentInventoryTrans);

            // Hands the icon pool to the scroll, which draws and releases single-node icons
            // itself.
            SkillNodeInventoryScroll.SetPool(inventoryIconPool);

            // State enter and exit callbacks keep nodeInventoryAni and componentInventoryAni in
            // step with the animator, so a second trigger is not fired while one is playing.
            IntoInventoryAni.Regist(AnimatorStateBehaviour.StateType.OnStateEnter, OnInventoryAniStateEnter);
            IntoInventoryAni.Regist(AnimatorStateBehaviour.StateType.OnStateExit, OnInventoryAniStateExit);
            // When the recycle popup's state ends, the popup object is switched off, ready to be
            // re-enabled by the next recycle.
            RecycleAni.Regist(AnimatorStateBehaviour.StateType.OnStateExit, OnRecycleAniStateExit);
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();

            // Gamepad panning runs every frame while the stick is held: SetGamepadMoveMap sets the
            // flag, and StopGamepadMoveMap clears it on release or any state change.
            if (movingMapByGamepad && CurInputMode == InputMode.Gamepad)
                MoveSkillNodeMapByDirection(moveDirection);

            // Edge panning while dragging a map node or component with the mouse. A pointer within
            // 2 pixels of an edge pushes the content the opposite way, revealing more of the map
            // on that side.
            if (CurInputMode == InputMode.Keyboard)
            {
                if (CurrentMouseOpState == MouseOpState.DragSkillNodeUnit || CurrentMouseOpState == MouseOpState.DragSkillNodeComponentSet)
                {
                    Vector2 v2 = Mouse.current.position.ReadValue();
                    // Shadows the moveDirection field on purpose; this value only serves the mouse
                    // edge pan of this frame.
                    Vector2 moveDirection = Vector2.zero;
                    // On a 1920 pixel wide screen the pointer must reach x 1918 or more; the
                    // content then moves left. A corner adds two axes, for example (-1, -1), which
                    // pans about 1.41 times faster.
                    if (v2.x >= Screen.width - 2)
                        moveDirection += Vector2.left;
                    if (v2.x <= 0)
                        moveDirection += Vector2.right;
                    if (v2.y >= Screen.height - 2)
                        moveDirection += Vector2.down;
                    if (v2.y <= 0)
                        moveDirection += Vector2.up;

                    // Goes through the same routine as gamepad panning, so the cursor raycast and
                    // selection latch in MoveSkillNodeMapByDirection also run during mouse edge
                    // panning.
                    if (moveDirection != Vector2.zero)
                        MoveSkillNodeMapByDirection(moveDirection);
                }
            }

            // scrollDown is set by the right stick. true scrolls the detail panel by +1 each
            // frame, false by -1, and null leaves it still. Nothing happens while the panel is
            // hidden.
            if (scrollDown.HasValue && SkillNodeInfoUnit.gameObject.activeSelf)
                SkillNodeInfoUnit.ManualScroll(scrollDown.Value ? 1 : -1);

            // The focus masks are recomputed every frame from the gamepad state. In keyboard mode
            // all three are off.
            PanelUnselectMask.SetActive(CurInputMode == InputMode.Gamepad && (CurrentGamepadOpState == GamepadOpState.SelectOnInventory || CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnInventory || CurrentGamepadOpState == GamepadOpState.SelectBasedOnSkillNode));
            InventoryUnselectMask.SetActive(CurInputMode == InputMode.Gamepad && (CurrentGamepadOpState == GamepadOpState.SelectOnMap || CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnMap || CurrentGamepadOpState == GamepadOpState.SelectBasedOnSkillNode));
            BasedOnUnselectNodeMask.SetActive(CurInputMode == InputMode.Gamepad && (CurrentGamepadOpState == GamepadOpState.SelectOnMap || CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnMap || CurrentGamepadOpState == GamepadOpState.SelectOnInventory || CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnInventory));

            // The LB, RB and LS hints are hidden in Default and in SelectReplaceOrConnectOnMap,
            // where those buttons do nothing in their handlers.
            foreach (var item in PadLBRBLSHotkeyObjs)
            {
                item.SetActive(CurInputMode == InputMode.Gamepad && (CurrentGamepadOpState == GamepadOpState.SelectOnMap || CurrentGamepadOpState == GamepadOpState.SelectBasedOnSkillNode || CurrentGamepadOpState == GamepadOpState.SelectOnInventory || CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnInventory));
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
        }

        /// <summary>
        /// Opens the screen without a based-on node. It resets the brain index, group mode, gamepad
        /// panning and cell count, draws everything, then applies the current input mode, which
        /// selects an initial target.
        /// </summary>
        public void ShowUI()
        {
            BasedOnSkillNodeObj.SetActive(false);
            SkillIndex = 0;
            groupOpEnabled = false;
            StopGamepadMoveMap();
            CellNumText.text = Player.Cell.ToString();
            // Rebuilds the cursor pointer data in case the resolution changed while the screen was
            // closed, since OnScreenResolutionChanged ignores events while the screen is inactive.
            ResetCursorPointEventData();

            ShowUIInternal();
            // Must come after ShowUIInternal. OnInputModeChangeTo searches the freshly drawn icons
            // for the centre element, and it returns early unless this object is already active in
            // the hierarchy.
            OnInputModeChangeTo(CustomInputManager.Instance.CurInputMode);

            //流程引导回调
            UITutorial.AutoShowUI(UITutorial.ShowTime.OpenWorkshop);
        }

        /// <summary>
        /// Opens the screen around a node the player is about to place. The node is shown in the
        /// based-on panel in inventory mode, and the rest matches the plain ShowUI.
        /// </summary>
        public void ShowUI(SkillNode basedOn)
        {
            BasedOnSkillNodeObj.SetActive(true);
            BasedOnSkillNode.SetToDefault();
            BasedOnSkillNode.ShowData(basedOn, SkillNodeIcon.Mode.Inventory);

            SkillIndex = 0;
            groupOpEnabled = false;
            StopGamepadMoveMap();
            CellNumText.text = Player.Cell.ToString();
            ResetCursorPointEventData();

            ShowUIInternal();
            OnInputModeChangeTo(CustomInputManager.Instance.CurInputMode);

            // In keyboard mode the based-on node is selected at once, replacing the centre-node
            // selection made by OnInputModeChangeTo, so the slots and nodes it fits are
            // highlighted on opening. Gamepad users reach it with LS.
            if (CurInputMode == InputMode.Keyboard)
                OnClickBasedOnSkillNode();

            //流程引导回调
            UITutorial.AutoShowUI(UITutorial.ShowTime.OpenWorkshop);
        }

        /// <summary>
        /// Full redraw. ShowBrain must run first to set BrainNode, which ShowSkillWorkshop draws.
        /// The mouse state is reset last so the newly drawn, pooled icons start without leftover
        /// highlights.
        /// </summary>
        private void ShowUIInternal()
        {
            ShowBrain(false);
            ShowSkillWorkshop();
            ShowSkillNodeInventory();

            SetMouseOpStateDefault();
        }

        //重置地图时 resetMapPos传true
        private void ShowBrain(bool resetMapPos)
        {
            // Picks the edited brain. Every other view method reads BrainNode, so a change of
            // SkillIndex only takes effect after this call.
            BrainNode = Player.Brains[SkillIndex];

            for (int i = 0; i < BrainPageIcons.Length; i++)
            {
                BrainPageIcon c = BrainPageIcons[i];
                // Shows only as many tabs as there are brains. With five tab icons and three
                // brains, tabs 3 and 4 are hidden.
                bool enable = i < Player.Brains.Count;
                c.gameObject.SetActive(enable);
                if (enable)
                {
                    c.ShowData(Player.Brains[i]);
                    c.UpdateHighlight(i == SkillIndex);
                }
            }

            // Brain switches pass true to bring the new map back to its origin. Redraws after an
            // edit pass false so the player's view position survives.
            if (resetMapPos)
                SetMapAnchoredPosition(Vector2.zero);

            // The warning strip shows for every reason other than NormalEffect. Later changes
            // arrive through OnBrainUnEffect and OnBrainReEffect.
            bool showWarning = BrainNode.UnEffectReason != BrainUnEffectReason.NormalEffect;
            BrainWarningObj.SetActive(showWarning);
            if (showWarning)
                ShowBrainUneffectTip(BrainNode.UnEffectReason);
        }

        /// <summary>
        /// Tab click. It redraws the chosen brain at the origin, then selects the node nearest the
        /// view centre through the mouse state machine.
        /// </summary>
        private void OnClickBrainIcon(int i)
        {
            SkillIndex = i;
            ShowBrain(true);
            ShowSkillWorkshop();

            TryShowCenterNodeOnKeyboardMode();
        }

        /// <summary>
        /// Redraws the map of BrainNode through the shared drawer. It gets back the grid extents
        /// maxX, maxY and minY, sizes the content from them, and derives the pan limits and frame
        /// offsets.
        /// </summary>
        private void ShowSkillWorkshop()
        {
            UISkillWorkshopUtils.DrawSkillNodeMap(this, BrainNode, true, out float maxX, out float maxY, out float minY, SetSkillNodeUnitEvent, SetSkillNodeSlotUnitEvent);

            // Content width is one gap per column. With an assumed gap of 100 and maxX of 4, the
            // width is 500.
            float workshopAreaWidth = (maxX + 1) * UISkillWorkshopUtils.MapNodeGapX;
            float halfViewHeight = WorkshopAreaViewTrans.rect.height / 2;
            WorkshopAreaTrans.sizeDelta = new Vector2(workshopAreaWidth, WorkshopAreaTrans.sizeDelta.y);
            // Pan limits. x runs from gap minus width (with gap 100 and width 500, -400) up to
            // half the view width minus one gap minus 80. The y limits extend beyond the outermost
            // rows by their distance, less 1.5 gaps, plus half the view height.
            RectLimit = (UISkillWorkshopUtils.MapNodeGapX - workshopAreaWidth, WorkshopAreaViewTrans.rect.width / 2 - UISkillWorkshopUtils.MapNodeGapX - 80f,
                 Math.Abs(maxY) * UISkillWorkshopUtils.MapNodeGapY - UISkillWorkshopUtils.MapNodeGapY * 1.5f + halfViewHeight,
                 -(Math.Abs(minY) * UISkillWorkshopUtils.MapNodeGapY - UISkillWorkshopUtils.MapNodeGapY * 1.5f + halfViewHeight));

            // Places the frames 96 units beyond the extreme rows. With minY -2, maxY 3 and an
            // assumed gap of 100, the top offset is 296 and the bottom is -396, both then added to
            // the map's y position.
            TopFrameOffset = -(minY * UISkillWorkshopUtils.MapNodeGapY - 96f);
            BottomFrameOffset = -(maxY * UISkillWorkshopUtils.MapNodeGapY + 96f);
            // Applies the new frame offsets right away, since the map position may not change
            // after a redraw.
            UpdateBgAndFrameUVAccordingToMap();

            for (int i = 0; i < BrainPageIcons.Length; i++)
            {
                BrainPageIcons[i].UpdateHighlight(i == SkillIndex);
            }
        }

        /// <summary>
        /// Rebuilds both inventory lists, then shows the active tab and its highlight.
        /// </summary>
        private void ShowSkillNodeInventory()
        {
            SetInventoryContent();
            ShowCurrentInventory();
        }

        /// <summary>
        /// Full rebuild of the single-node list in the current order of Player.SkillNodeInventory.
        /// The sort routines call it right after reordering that list.
        /// </summary>
        private void ShowInventoryNodeList()
        {
            SkillNodeInventoryScroll.ReleaseAllInventorySkillNodeIcons();
            SkillNodeInventoryScroll.Setup(Player.SkillNodeInventory);
        }

        /// <summary>
        /// One pooled unit per component, in inventory order. Pooled units may come back in any
        /// child order, so SetSiblingIndex forces the visual order to match the list, and the
        /// gamepad's "first child" pick relies on that.
        /// </summary>
        private void ShowInventoryComponentList()
        {
            ReleaseAllInventoryComponentSetUnits();
            for (int i = 0; i < Player.SkillNodeComponentInventory.Count; i++)
            {
                SkillNode skillNodeComponent = Player.SkillNodeComponentInventory[i];
                NodeComponentUnit unit = GetInventoryComponentSetUnit();
                unit.Initialize();
                unit.ShowData(skillNodeComponent);
                SetNodeComponentUnitEvent(unit);
                unit.transform.SetSiblingIndex(i);
            }
        }

        private void SetInventoryContent()
        {
            ShowInventoryNodeList();
            ShowInventoryComponentList();
        }

        /// <summary>
        /// Switches tab visibility and button highlight to CurInventoryType. This is also where the
        /// new-component badge is cleared or shown.
        /// </summary>
        private void ShowCurrentInventory()
        {
            SkillNodeInventoryObj.SetActive(CurInventoryType == InventoryType.Single);
            ComponentInventoryObj.SetActive(CurInventoryType == InventoryType.Component);

            for (int i = 0; i < inventoryTypeBtns.Length; i++)
            {
                inventoryTypeBtns[i].UpdateHighlight(i == (int)CurInventoryType);
            }

            // Opening the component tab counts as seeing the new components, so the persisted flag
            // is cleared. On the single tab the badge reflects that flag.
            if (CurInventoryType == InventoryType.Component)
            {
                NewComponentTipObj.SetActive(false);
                Player.GetPlayer().NewComponentTip = false;
            }
            else
            {
                NewComponentTipObj.SetActive(Player.GetPlayer().NewComponentTip);
            }
        }

        /// <summary>
        /// Rebuilds the node list after an edit through the scroll's Refresh, where
        /// ShowInventoryNodeList uses Setup.
        /// </summary>
        private void RefreshSkillNodeInventory()
        {
            SkillNodeInventoryScroll.ReleaseAllInventorySkillNodeIcons();
            SkillNodeInventoryScroll.Refresh(Player.SkillNodeInventory);
        }

        #region IDrawSkillNodeMap
        /// <summary>
        /// Has no setter, so it keeps the default value of DrawMapMode.
        /// </summary>
        public DrawMapMode DrawMapMode { get; }
        public BrainNodeUnit BrainNodeUnit => BrainUnit;
        /// <summary>
        /// Map icons placed by the drawer. Every map highlight loop, map raycast follow-up and
        /// centre search walks this list.
        /// </summary>
        public List<SkillNodeIcon> SkillNodeIcons { get; } = new List<SkillNodeIcon>();
        /// <summary>
        /// Empty slot units on the map. Drop highlighting and the position correction after
        /// disconnect or recycle search this list by parent and child index.
        /// </summary>
        public List<SkillNodeSlotUnit> SkillNodeSlotUnits { get; } = new List<SkillNodeSlotUnit>();
        /// <summary>
        /// Connection lines. Each one is refreshed after every pan because its on-screen placement
        /// depends on the map position.
        /// </summary>
        public List<SkillNodeLineUnit> SkillNodeLineUnits { get; } = new List<SkillNodeLineUnit>();
        public SkillNodeIcon.Pool MapIconPool => mapIconPool;
        public SkillNodeSlotUnit.Pool MapSlotPool => mapSlotPool;
        public SkillNodeLineUnit.Pool MapLinePool => mapLinePool;
        #endregion

        #region Component Inventory
        /// <summary>
        /// Active component units in visual order. The sort routines reassign it and reapply
        /// sibling indices so list order and child order stay equal.
        /// </summary>
        private List<NodeComponentUnit> InventoryComponentUnits = new List<NodeComponentUnit>();
        private Dictionary<SkillNode, int> sortDic = new Dictionary<SkillNode, int>();
        /// <summary>
        /// Every unit taken from the pool is recorded here, so release-all and the highlight loops
        /// can find it.
        /// </summary>
        private NodeComponentUnit GetInventoryComponentSetUnit()
        {
            NodeComponentUnit unit = inventoryComponmentUnitPool.Get();
            InventoryComponentUnits.Add(unit);
            return unit;
        }

        private void ReleaseAllInventoryComponentSetUnits()
        {
            // Copies to an array first, because releasing a unit removes it from the list being
            // enumerated.
            foreach (var item in InventoryComponentUnits.ToArray())
                ReleaseInventoryComponentSetUnit(item);
        }

        private void ReleaseInventoryComponentSetUnit(NodeComponentUnit unit)
        {
            inventoryComponmentUnitPool.Release(unit);
            InventoryComponentUnits.Remove(unit);
        }
        #endregion

        /// <summary>
        /// Columns in the single-node inventory grid. GetOffsetInventoryIcon moves by this many
        /// entries for an up or down step.
        /// </summary>
        public const int SkillNodeIconXCount = 3;

        #region #Operation
        /// <summary>
        /// Active inventory tab. ShowUI does not reset it, so the last tab viewed is kept across
        /// openings.
        /// </summary>
        InventoryType CurInventoryType = InventoryType.Single;

        #region Objects
        SkillNodeIcon.Pool mapIconPool;
        SkillNodeSlotUnit.Pool mapSlotPool;
        SkillNodeLineUnit.Pool mapLinePool;
        SkillNodeIcon.Pool inventoryIconPool;
        NodeComponentUnit.Pool inventoryComponmentUnitPool;
        #endregion

        #region Common States
        /// <summary>
        /// Mouse and keyboard interaction states. Select states mark a target and show where it
        /// fits; Drag states also show the floating copy and, for map drags, the disconnect areas.
        /// </summary>
        private enum MouseOpState
        {
            Default,
            SelectInventorySkillNodeIcon,
            DragInventorySkillNodeIcon,
            SelectInventoryComponentSetUnit,
            DragInventoryComponentSetUnit,
            SelectSkillNodeUnit, SelectNodeComponent,
            DragSkillNodeUnit,
            DragSkillNodeComponentSet,
            SelectSkillNodeSlotUnit,
            SelectBasedOnSkillNode,
        }
        /// <summary>
        /// Each Current... field below belongs to one state and is only read while that state is
        /// current.
        /// </summary>
        private MouseOpState CurrentMouseOpState = MouseOpState.Default;
        private SkillNode CurrentSelectInventorySkillNode;
        private SkillNode CurrentDragInventorySkillNode;
        private NodeComponentUnit CurrentSelectComponentSet;
        private NodeComponentUnit CurrentDragInventoryComponentSet;
        private SkillNodeIcon CurrentSelectMapSkillNode, CurrentSelectMapNodeComponent;
        private SkillNodeIcon CurrentDragMapSkillNode, CurrentDragMapSkillNodeComponent;
        private SkillNodeSlotUnit CurrentSelectSkillNodeSlot;
        /// <summary>
        /// True while the component-op hotkey is held. It makes clicks and drags on a map node with
        /// children treat that node and its descendants as one component. Every opening resets it
        /// to false.
        /// </summary>
        private bool groupOpEnabled = false;
        #endregion

        #region Gamepad
        /// <summary>
        /// Gamepad focus states. Picking an item on the map leads to choosing an inventory item for
        /// it, and picking an inventory item leads to choosing a map destination. A confirms each
        /// step, and B steps back.
        /// </summary>
        private enum GamepadOpState
        {
            Default,
            SelectOnMap,
            SelectReplaceOrConnectOnMap,
            SelectOnInventory,
            SelectReplaceOrConnectOnInventory,
            SelectBasedOnSkillNode,
        }
        /// <summary>
        /// Which selected element the current gamepad state points at. It chooses which of the
        /// _Gamepad fields is live and which actions the buttons take.
        /// </summary>
        private enum GamepadOpTarget
        {
            None,
            SkillNode,
            SkillNodeSlot,
            SkillNodeReplace,
            SkillNodeSlotConnect,
            InventoryNode,
            InventoryComponent,
            InventoryNodeReplace,
            InventoryComponentReplace,
            BasedOnSkillNode,
        }
        private GamepadOpState currentGamepadOpState = GamepadOpState.Default;
        /// <summary>
        /// The state left by the last real change. A success or a B press returns to it.
        /// </summary>
        private GamepadOpState lastGamepadOpState = GamepadOpState.Default;
        private GamepadOpTarget currentGamepadOpTarget = GamepadOpTarget.None;
        /// <summary>
        /// Target recorded when A moves from picking to choosing. It tells the second A press
        /// whether the source is an inventory node, an inventory component, a map node or a map
        /// slot.
        /// </summary>
        private GamepadOpTarget LastGamepadOpTarget = GamepadOpTarget.None;
        private SkillNodeIcon CurrentSelectNodeOnMap_Gamepad;
        private SkillNodeIcon CurrentSelectNodeReplaceOnMap_Gamepad;
        private SkillNodeSlotUnit CurrentSelectSlotOnMap_Gamepad;
        private SkillNodeSlotUnit CurrentSelectSlotConnectOnMap_Gamepad;
        /// <summary>
        /// Only a real change updates lastGamepadOpState. Re-applying the same state, for example
        /// after a tab switch, keeps the remembered previous state. Going SelectOnMap then
        /// SelectReplaceOrConnectOnInventory twice still leaves last as SelectOnMap.
        /// </summary>
        private GamepadOpState CurrentGamepadOpState
        {
            get => currentGamepadOpState;
            set
            {
                if (currentGamepadOpState == value)
                    return;
                lastGamepadOpState = currentGamepadOpState;
                currentGamepadOpState = value;
            }
        }
        private GamepadOpState LastGamepadOpState => lastGamepadOpState;
        private GamepadOpTarget CurrentGamepadOpTarget
        {
            get => currentGamepadOpTarget;
            set
            {
                if (currentGamepadOpTarget == value)
                    return;
                currentGamepadOpTarget = value;
            }
        }
        private SkillNodeIcon currentSelectNodeIconOnInventory_Gamepad;
        private SkillNode CurrentSelectNodeOnInventory_Gamepad;
        private SkillNodeIcon currentSelectNodeIconReplaceOnInventory_Gamepad;
        private SkillNode CurrentSelectNodeReplaceOnInventory_Gamepad;
        /// <summary>
        /// Setting the icon also caches its SkillNode, which the actions pass on, so a later
        /// inventory redraw that reuses the icon does not change which node is acted on. A non-null
        /// value also scrolls the icon into view and updates an open detail panel.
        /// </summary>
        private SkillNodeIcon CurrentSelectNodeIconOnInventory_Gamepad
        {
            get => currentSelectNodeIconOnInventory_Gamepad;
            set
            {
                currentSelectNodeIconOnInventory_Gamepad = value;
                CurrentSelectNodeOnInventory_Gamepad = value == null ? null : value.SkillNode;

                if (value != null)
                {
                    IconScroll.MakeSureScrollShowContentVertical2(value.transform);
                    ShowNodeInfoIfActive(value.SkillNode);
                }
            }
        }
        /// <summary>
        /// Same as the pick-side property, for the inventory item chosen as a replace or connect
        /// source after a map element was picked.
        /// </summary>
        private SkillNodeIcon CurrentSelectNodeIconReplaceOnInventory_Gamepad
        {
            get => currentSelectNodeIconReplaceOnInventory_Gamepad;
            set
            {
                currentSelectNodeIconReplaceOnInventory_Gamepad = value;
                CurrentSelectNodeReplaceOnInventory_Gamepad = value == null ? null : value.SkillNode;

                if (value != null)
                {
                    IconScroll.MakeSureScrollShowContentVertical2(value.transform);
                    ShowNodeInfoIfActive(value.SkillNode);
                }
            }
        }
        private NodeComponentUnit currentSelectComponentOnInventory_Gamepad;
        private NodeComponentUnit currentSelectComponentReplaceOnInventory_Gamepad;
        /// <summary>
        /// Unlike the node icon properties, no SkillNode is cached. Actions read it from the unit
        /// when they run.
        /// </summary>
        private NodeComponentUnit CurrentSelectComponentOnInventory_Gamepad
        {
            get => currentSelectComponentOnInventory_Gamepad;
            set
            {
                currentSelectComponentOnInventory_Gamepad = value;
                if (value != null)
                {
                    ComponentScroll.MakeSureScrollShowContentVertical(value.transform);
                    ShowNodeInfoIfActive(value.SkillNode);
                }
            }
        }
        private NodeComponentUnit CurrentSelectComponentReplaceOnInventory_Gamepad
        {
            get => currentSelectComponentReplaceOnInventory_Gamepad;
            set
            {
                currentSelectComponentReplaceOnInventory_Gamepad = value;
                if (value != null)
                {
                    ComponentScroll.MakeSureScrollShowContentVertical(value.transform);
                    ShowNodeInfoIfActive(value.SkillNode);
                }
            }
        }

        /// <summary>
        /// Set while the stick pans the map. moveDirection holds the inverted stick vector so
        /// content moves against the stick and the view travels with it.
        /// </summary>
        private bool movingMapByGamepad = false;
        private Vector2 moveDirection;
        /// <summary>
        /// Latch against re-selecting on every frame of panning. Once the cursor lands on a node or
        /// slot, later hits are ignored until a frame finds no node or slot under the cursor or the
        /// gamepad state changes.
        /// </summary>
        bool continueInSelecting = false;
        #endregion

        #region Keyboard
        /// <summary>
        /// Right-stick scroll request for the detail panel: true for down, false for up, null for
        /// none. Update reads it every frame.
        /// </summary>
        private bool? scrollDown = null;
        #endregion

        #region Input System Recognition
        /// <summary>
        /// Input mode last applied while the screen was active. Updates that arrive while the
        /// screen is inactive are ignored, and ShowUI applies the current mode on opening.
        /// </summary>
        private InputMode CurInputMode = InputMode.Keyboard;
        #endregion

        #region Function
        /// <summary>
        /// Enters a mouse state and applies its highlights and tips. Going from one non-default
        /// state straight to another first resets everything, so nothing from the previous
        /// selection lingers, and last2Empty then keeps the Default case from resetting twice.
        /// </summary>
        private void SetMouseOperationState(MouseOpState state)
        {
            bool last2Empty = false;
            if (CurrentMouseOpState != MouseOpState.Default && state != MouseOpState.Default)
            {
                last2Empty = true;
                SetMouseOpStateDefault();
            }

            // Assigned after the optional reset, because SetMouseOpStateDefault itself writes
            // Default.
            CurrentMouseOpState = state;
            switch (state)
            {
                default:
                    break;
                case MouseOpState.Default:
                    if (!last2Empty)
                        SetMouseOpStateDefault();
                    break;
                // Selecting an inventory node marks it, lights the slots it can fill and the map
                // nodes it can replace, and shows the recycle yield of that node alone
                // (includeChild false).
                case MouseOpState.SelectInventorySkillNodeIcon:
                    ShowInventoryIconSelect(CurrentSelectInventorySkillNode, NodeSelState.Selected);
                    ShowAvailableSlotToInventory(CurrentSelectInventorySkillNode);
                    ShowMapSkillNodeReplaceableByNode(CurrentSelectInventorySkillNode);
                    ShowNodeInfoIfActive(CurrentSelectInventorySkillNode);

                    // Tip flags are OR-ed together. Only one of show or hide detail is offered,
                    // depending on whether the panel is open.
                    WorkshopOpTip.OpDefine ops = 0;
                    ops |= WorkshopOpTip.OpDefine.KB_Recycle;
                    ops |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail;
                    ops |= WorkshopOpTip.OpDefine.KB_Return;
                    WorkshopOpTipPanel.Show(ops);
                    int recycleNum = SkillNodeEx.RecycleCellNum(CurrentSelectInventorySkillNode, Player, false);
                    WorkshopOpTipPanel.SetRecycleNum(recycleNum);
                    break;
                // An inventory drag shows the floating copy of the node alone. The icon's own
                // selection mark is added by OnBeginDragSkillNodeIcon after this call.
                case MouseOpState.DragInventorySkillNodeIcon:
                    ShowAvailableSlotToInventory(CurrentDragInventorySkillNode);
                    ShowMapSkillNodeReplaceableByNode(CurrentDragInventorySkillNode);
                    ShowPointerFloatingSkillNode(CurrentDragInventorySkillNode, true);
                    ShowNodeInfoIfActive(CurrentDragInventorySkillNode);
                    break;
                // For a component, the recycle preview passes true, so it covers the whole set
                // rather than its root alone.
                case MouseOpState.SelectInventoryComponentSetUnit:
                    ShowInventoryComponentSelect(CurrentSelectComponentSet, NodeSelState.Selected);
                    ShowMapSkillNodeReplaceableByComponent(CurrentSelectComponentSet.SkillNode);
                    ShowAvailableSlotToInventory(CurrentSelectComponentSet.SkillNode);
                    ShowNodeInfoIfActive(CurrentSelectComponentSet.SkillNode);

                    WorkshopOpTip.OpDefine ops2 = 0;
                    ops2 |= WorkshopOpTip.OpDefine.KB_Recycle;
                    ops2 |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail;
                    ops2 |= WorkshopOpTip.OpDefine.KB_Return;
                    WorkshopOpTipPanel.Show(ops2);
                    int recycleNumcomponent = SkillNodeEx.RecycleCellNum(CurrentSelectComponentSet.SkillNode, Player, true);
                    WorkshopOpTipPanel.SetRecycleNum(recycleNumcomponent);
                    break;
                case MouseOpState.DragInventoryComponentSetUnit:
                    ShowInventoryComponentSelect(CurrentDragInventoryComponentSet, NodeSelState.Selected);
                    // The floating copy for a component passes onlySelf false, so it draws with
                    // its children.
                    ShowPointerFloatingSkillNode(CurrentDragInventoryComponentSet.SkillNode, false);
                    ShowMapSkillNodeReplaceableByComponent(CurrentDragInventoryComponentSet.SkillNode);
                    ShowAvailableSlotToInventory(CurrentDragInventoryComponentSet.SkillNode);
                    ShowNodeInfoIfActive(CurrentDragInventoryComponentSet.SkillNode);
                    break;
                // Selecting a map node sorts both inventories so items that can replace it come
                // first, and tints the inventory items by that fit.
                case MouseOpState.SelectSkillNodeUnit:
                    ShowMapSkillNodeSelect(CurrentSelectMapSkillNode, NodeSelState.Selected);
                    ShowMapSkillNodeReplaceableByNode(CurrentSelectMapSkillNode.SkillNode);
                    SortContentByCurrentNode(CurrentSelectMapSkillNode.SkillNode);
                    ShowSkillNodeIconCompatible(CurrentSelectMapSkillNode.SkillNode);
                    ShowSkillNodeComponentCompatible(CurrentSelectMapSkillNode.SkillNode);
                    ShowNodeInfoIfActive(CurrentSelectMapSkillNode.SkillNode);

                    WorkshopOpTip.OpDefine ops3 = 0;
                    ops3 |= WorkshopOpTip.OpDefine.KB_Recycle;
                    ops3 |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail;
                    // The group-operation hint is offered only when the node has children, since
                    // only then would group mode act differently.
                    ops3 |= CurrentSelectMapSkillNode.SkillNode.CurChildCount > 0 ? WorkshopOpTip.OpDefine.KB_GroupOp : 0;
                    ops3 |= WorkshopOpTip.OpDefine.KB_Return;
                    WorkshopOpTipPanel.Show(ops3);
                    int recycleNumSkillnode = SkillNodeEx.RecycleCellNum(CurrentSelectMapSkillNode.SkillNode, Player, false);
                    WorkshopOpTipPanel.SetRecycleNum(recycleNumSkillnode);
                    break;
                // Selecting a map component does not tint the map's replaceable nodes, unlike the
                // single-node case, and it outlines the set with the component frame.
                case MouseOpState.SelectNodeComponent:
                    ShowMapSkillNodeSelect(CurrentSelectMapNodeComponent, NodeSelState.Selected);
                    SortContentByCurrentNode(CurrentSelectMapNodeComponent.SkillNode);
                    ShowSkillNodeIconCompatible(CurrentSelectMapNodeComponent.SkillNode);
                    ShowSkillNodeComponentCompatible(CurrentSelectMapNodeComponent.SkillNode);
                    ShowNodeInfoIfActive(CurrentSelectMapNodeComponent.SkillNode);
                    ShowMapNodeComponentSelect(CurrentSelectMapNodeComponent);

                    WorkshopOpTip.OpDefine ops4 = 0;
                    ops4 |= WorkshopOpTip.OpDefine.KB_Recycle;
                    ops4 |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail;
                    ops4 |= WorkshopOpTip.OpDefine.KB_Return;
                    WorkshopOpTipPanel.Show(ops4);
                    int recycleNumSKillnodeComponent = SkillNodeEx.RecycleCellNum(CurrentSelectMapNodeComponent.SkillNode, Player, true);
                    WorkshopOpTipPanel.SetRecycleNum(recycleNumSKillnodeComponent);
                    break;
                // A single-node map drag shows the one-area disconnect layout (onlyUnit true) and
                // uses ShowAvailableSlotToMapNode, which checks slots with the map flag.
                case MouseOpState.DragSkillNodeUnit:
                    ShowMapSkillNodeSelect(CurrentDragMapSkillNode, NodeSelState.Selected);
                    ShowPointerFloatingSkillNode(CurrentDragMapSkillNode.SkillNode, true);
                    ShowDisconnectArea(CurrentDragMapSkillNode.SkillNode, true);
                    ShowMapSkillNodeReplaceableByNode(CurrentDragMapSkillNode.SkillNode);
                    ShowAvailableSlotToMapNode(CurrentDragMapSkillNode.SkillNode);
                    ShowNodeInfoIfActive(CurrentDragMapSkillNode.SkillNode);
                    break;
                // A component drag shows the unit and component disconnect areas. It re-shows the
                // component frame that the state change's reset hid.
                case MouseOpState.DragSkillNodeComponentSet:
                    ShowMapSkillNodeSelect(CurrentDragMapSkillNodeComponent, NodeSelState.Selected);
                    ShowPointerFloatingSkillNode(CurrentDragMapSkillNodeComponent.SkillNode, false);
                    ShowDisconnectArea(CurrentDragMapSkillNodeComponent.SkillNode, false);
                    ShowMapSkillNodeReplaceableByComponent(CurrentDragMapSkillNodeComponent.SkillNode);
                    ShowAvailableSlotToMapNode(CurrentDragMapSkillNodeComponent.SkillNode);
                    ShowMapNodeComponentSelect(CurrentDragMapSkillNodeComponent);
                    break;
                // Selecting an empty slot sorts the inventories by what can connect there. The
                // detail panel shows the slot's parent, since the slot itself holds no node.
                case MouseOpState.SelectSkillNodeSlotUnit:
                    ShowMapSkillNodeSlotSelect(CurrentSelectSkillNodeSlot, NodeSelState.Selected);
                    SortContentByCurrentSlot(CurrentSelectSkillNodeSlot.EmptyNode);
                    ShowInventorySkillNodeCanConnectToSlot(CurrentSelectSkillNodeSlot.EmptyNode);
                    ShowNodeInfoIfActive(CurrentSelectSkillNodeSlot.EmptyNode.ParentNode);

                    WorkshopOpTip.OpDefine ops5 = 0;
                    ops5 |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail;
                    ops5 |= WorkshopOpTip.OpDefine.KB_Return;
                    WorkshopOpTipPanel.Show(ops5);
                    break;
                // Selecting the based-on node lights the slots and map nodes it fits, like an
                // inventory node, but offers no recycle.
                case MouseOpState.SelectBasedOnSkillNode:
                    BasedOnSkillNode.SetSelState(NodeSelState.Selected);
                    ShowMapSkillNodeReplaceableByNode(BasedOnSkillNode.SkillNode);
                    ShowAvailableSlotToInventory(BasedOnSkillNode.SkillNode);
                    ShowNodeInfoIfActive(BasedOnSkillNode.SkillNode);

                    WorkshopOpTip.OpDefine ops6 = 0;
                    ops6 |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail;
                    ops6 |= WorkshopOpTip.OpDefine.KB_Return;
                    WorkshopOpTipPanel.Show(ops6);
                    break;
            }
        }

        /// <summary>
        /// Common reset behind every state change and redraw: hides the drag visuals, clears all
        /// highlights, and restores the default tip set. Passing null to ShowNodeInfoIfActive
        /// leaves an open detail panel showing its last node, because ShowNodeInfo ignores null.
        /// </summary>
        private void SetMouseOpStateDefault()
        {
            CurrentMouseOpState = MouseOpState.Default;
            HidePointerFloatingSkillNode();
            HideDisconnectArea();
            HideComponentSelectFrame();
            SetNodeMapAndInventoryIconDefault();
            SetOpTipDefault();
            ShowNodeInfoIfActive(null);
        }

        private void SetNodeMapAndInventoryIconDefault()
        {
            // Clears selection and compatibility marks on the inventory icons, map nodes, slots,
            // component units and the based-on node in one call.
            SetInventorySkillNodeIconDefault(); SetMapSkillNodeDefault(); SetSkillNodeSlotDefault(); SetNodeComponentUnitDefault(); SetBasedOnSkillNodeDefault();
        }

        private void SetMapSkillNodeDefault()
        {
            foreach (var n in SkillNodeIcons)
            {
                n.SetToDefault();
            }
        }

        private void SetInventorySkillNodeIconDefault()
        {
            SkillNodeInventoryScroll.SetSkillNodeIconDefault();
        }

        private void SetSkillNodeSlotDefault()
        {
            foreach (var n in SkillNodeSlotUnits)
            {
                // Slots need both their availability tint and their selection mark cleared. The
                // other highlight passes set these independently.
                n.SetAvailableState(SkillNodeSlotUnit.State.Default);
                n.SetSelState(NodeSelState.Default);
            }
        }

        private void SetNodeComponentUnitDefault()
        {
            foreach (var n in InventoryComponentUnits)
            {
                n.SetCompatibleState(CompatibleState.Default);
                n.SetSelState(NodeSelState.Default);
            }
        }

        private void SetBasedOnSkillNodeDefault()
        {
            BasedOnSkillNode.SetSelState(NodeSelState.Default);
        }

        private void SetOpTipDefault()
        {
            // Default keyboard tips: return, plus show or hide detail depending on whether the
            // panel is open.
            WorkshopOpTip.OpDefine ops = WorkshopOpTip.OpDefine.KB_Return;
            ops |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.KB_HideDetail : WorkshopOpTip.OpDefine.KB_ShowDetail;
            WorkshopOpTipPanel.Show(ops);
        }

        /// <summary>
        /// onlySelf true draws just the node. Component drags pass false to include its children.
        /// </summary>
        private void ShowPointerFloatingSkillNode(SkillNode node, bool onlySelf = false)
        {
            PointerFloating.ShowData(node, onlySelf);
        }

        private void HidePointerFloatingSkillNode()
        {
            PointerFloating.Hide();
        }

        /// <summary>
        /// onlyUnit true shows only the single-unit area; false shows the unit and component areas
        /// instead. The node argument does not affect the choice.
        /// </summary>
        private void ShowDisconnectArea(SkillNode node, bool onlyUnit)
        {
            DisconnetcAreaSet.SetActive(true);
            DisconnectOnlyUnitArea.SetShow(onlyUnit);
            DisconnectUnitArea.SetShow(!onlyUnit);
            DisconnectComponentArea.SetShow(!onlyUnit);
        }

        private void HideDisconnectArea()
        {
            DisconnetcAreaSet.SetActive(false);
        }

        private void HideComponentSelectFrame()
        {
            MapComponentSelectFrame.Hide();
        }

        /// <summary>
        /// Tints every slot by whether the given inventory item could connect there.
        /// ChildCountLimit still counts as Available, so a drop there reaches the manager, which
        /// then reports the limit with a tip.
        /// </summary>
        private void ShowAvailableSlotToInventory(SkillNode node)
        {
            foreach (var s in SkillNodeSlotUnits)
            {
                s.SetAvailableState(SkillNodeEx.CanConnect(s.EmptyNode.ParentNode, node, s.EmptyNode.ChildIndex) switch
                {
                    ConnectCheck.Success => SkillNodeSlotUnit.State.Available,
                    ConnectCheck.ChildCountLimit => SkillNodeSlotUnit.State.Available,
                    _ => SkillNodeSlotUnit.State.NotAvailable
                });
            }
        }

        /// <summary>
        /// Same tinting for an item that is already on the map. It differs only by the extra true
        /// argument to CanConnect.
        /// </summary>
        private void ShowAvailableSlotToMapNode(SkillNode node)
        {
            foreach (var s in SkillNodeSlotUnits)
            {
                s.SetAvailableState(SkillNodeEx.CanConnect(s.EmptyNode.ParentNode, node, s.EmptyNode.ChildIndex, true) switch
                {
                    ConnectCheck.Success => SkillNodeSlotUnit.State.Available,
                    ConnectCheck.ChildCountLimit => SkillNodeSlotUnit.State.Available,
                    _ => SkillNodeSlotUnit.State.NotAvailable
                });
            }
        }

        /// <summary>
        /// Tints every map node by whether the given node could replace it. A full replace is
        /// Compatible, a replace that returns the target to the inventory is PartlyCompatible, and
        /// anything else is NotCompatible. The node's own icon is left at Default.
        /// </summary>
        private void ShowMapSkillNodeReplaceableByNode(SkillNode node)
        {
            foreach (var n in SkillNodeIcons)
            {
                if (n.SkillNode == node)
                {
                    n.SetCompatibleState(CompatibleState.Default);
                }
                else
                {
                    n.SetCompatibleState(SkillNodeEx.SkillNodeCanReplace(node, n.SkillNode) switch
                    {
                        ReplaceableCheck.TotallyReplaced => CompatibleState.Compatible,
                        ReplaceableCheck.ReplacedToInventory => CompatibleState.PartlyCompatible,
                        _ => CompatibleState.NotCompatible
                    });
                }
            }
        }

        /// <summary>
        /// Component version of the replace tint, using SkillNodeComponentCanReplace. The
        /// component's own root icon is set to None rather than Default.
        /// </summary>
        private void ShowMapSkillNodeReplaceableByComponent(SkillNode node)
        {
            foreach (var n in SkillNodeIcons)
            {
                if (n.SkillNode == node)
                {
                    n.SetCompatibleState(CompatibleState.None);
                }
                else
                {
                    n.SetCompatibleState(SkillNodeEx.SkillNodeComponentCanReplace(node, n.SkillNode) switch
                    {
                        ReplaceableCheck.TotallyReplaced => CompatibleState.Compatible,
                        ReplaceableCheck.ReplacedToInventory => CompatibleState.PartlyCompatible,
                        _ => CompatibleState.NotCompatible
                    });
                }
            }
        }

        /// <summary>
        /// Return -1 if node1 should rank in front of node2
        /// </summary>
        /// <param name="node1"></param>
        /// <param name="node2"></param>
        /// <returns></returns>
        private int NodeComparisonToTargetNode(SkillNode node1, SkillNode node2, SkillNode target)
        {
            // Works in long so the difference of two sort values cannot overflow, then reduces it
            // to -1, 0 or 1 as a Comparison expects.
            long r = NodeSortValueToTargetNode(node1, target) - NodeSortValueToTargetNode(node2, target);
            if (r != 0)
                return r > 0 ? 1 : -1;
            return 0;
        }

        /// <summary>
        /// Sort key: the replace bucket times one billion plus the node's own order. A fully
        /// replacing node keyed 21,515,001 stays 21,515,001, while an unusable one becomes
        /// 2,021,515,001. Replace fit therefore dominates as long as SkillNodeSortValue stays under
        /// one billion.
        /// </summary>
        private long NodeSortValueToTargetNode(SkillNode node, SkillNode target)
        {
            // TotallyReplaced ranks first, ReplacedToInventory second, None third. Any other check
            // result goes last.
            long b = SkillNodeEx.SkillNodeCanReplace(node, target) switch
            {
                ReplaceableCheck.TotallyReplaced => 0,
                ReplaceableCheck.ReplacedToInventory => 1,
                ReplaceableCheck.None => 2,
                _ => 3,
            };
            return b * 1000000000 + SkillNodeSortValue(node);
        }

        /// <summary>
        /// Packs the table fields into one number: node type, then basic id, then id minus quality,
        /// then 3 minus quality, so higher quality sorts earlier. node_type 2, basic_id 15, id 1502
        /// and quality 2 give 20,000,000 + 1,500,000 + 15,000 + 1 = 21,515,001.
        /// </summary>
        private long SkillNodeSortValue(SkillNode node)
        {
            CsvSkillNode c = node.CsvSkillNode;
            return c.node_type * 10000000
                 + c.basic_id * 100000
                 + (c.id - c.quality) * 10
                 + (3 - c.quality);
        }

        /// <summary>
        /// Reorders the player's actual inventory list, not just the view, so the new order
        /// persists. It then rebuilds the node list. Components are sorted by bucket only, and
        /// sibling indices are reapplied to match.
        /// </summary>
        private void SortContentByCurrentNode(SkillNode node)
        {
            Player.GetPlayer().SkillNodeInventory = Player.GetPlayer().SkillNodeInventory.OrderBy(n => NodeSortValueToTargetNode(n, node)).ToList();
            ShowInventoryNodeList();

            // The component is the source and the map node the target, matching the order used for
            // nodes in NodeSortValueToTargetNode.
            InventoryComponentUnits = InventoryComponentUnits.SwiftSort(c => SkillNodeEx.SkillNodeCanReplace(c.SkillNode, node) switch
            {
                ReplaceableCheck.TotallyReplaced => 0,
                ReplaceableCheck.ReplacedToInventory => 1,
                ReplaceableCheck.None => 2,
                _ => 3,
            });
            for (int i = 0; i < InventoryComponentUnits.Count; i++)
            {
                InventoryComponentUnits[i].transform.SetSiblingIndex(i);
            }

            // Jumps both lists to the top so the best matches, now first, are visible.
            ScrollToHead();
        }

        private int NodeComparisonToTargetEmptyNode(SkillNode node1, SkillNode node2, EmptyNode target)
        {
            long r = NodeSortValueToTargetEmptyNode(node1, target) - NodeSortValueToTargetEmptyNode(node2, target);
            if (r != 0)
                return r > 0 ? 1 : -1;
            return 0;
        }

        /// <summary>
        /// Slot sort key: bucket 0 when the node can connect or is blocked only by the child limit,
        /// bucket 1 otherwise. It is then scaled and combined with the node's own order as in
        /// NodeSortValueToTargetNode.
        /// </summary>
        private long NodeSortValueToTargetEmptyNode(SkillNode node, EmptyNode emptyNode)
        {
            long b = SkillNodeEx.CanConnect(emptyNode.ParentNode, node, emptyNode.ChildIndex) switch
            {
                ConnectCheck.Success => 0,
                ConnectCheck.ChildCountLimit => 0,
                _ => 1,
            };
            return b * 1000000000 + SkillNodeSortValue(node);
        }

        /// <summary>
        /// Same reordering as SortContentByCurrentNode, but ranked by connectability to one empty
        /// slot. ChildCountLimit sorts with Success.
        /// </summary>
        private void SortContentByCurrentSlot(EmptyNode emptyNode)
        {
            SkillNode parentNode = emptyNode.ParentNode;
            Player.GetPlayer().SkillNodeInventory = Player.GetPlayer().SkillNodeInventory.OrderBy(n => NodeSortValueToTargetEmptyNode(n, emptyNode)).ToList();
            ShowInventoryNodeList();

            InventoryComponentUnits = InventoryComponentUnits.SwiftSort(c => SkillNodeEx.CanConnect(parentNode, c.SkillNode, emptyNode.ChildIndex) switch
            {
                ConnectCheck.Success => 0,
                ConnectCheck.ChildCountLimit => 0,
                _ => 1,
            });
            for (int i = 0; i < InventoryComponentUnits.Count; i++)
            {
                InventoryComponentUnits[i].transform.SetSiblingIndex(i);
            }

            ScrollToHead();
        }

        private void ScrollToHead()
        {
            // Zero anchored position puts both scroll contents back at their start.
            IconScroll.content.anchoredPosition = Vector2.zero;
            ComponentScroll.content.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Tints inventory items by whether they can connect to the slot's parent at its child
        /// index. The node icons are tinted by the scroll itself; components are tinted here, with
        /// ChildCountLimit still counted Compatible.
        /// </summary>
        private void ShowInventorySkillNodeCanConnectToSlot(EmptyNode emptyNode)
        {
            SkillNode parent = emptyNode.ParentNode;
            int slotIdx = emptyNode.ChildIndex;
            SkillNodeInventoryScroll.ShowInventorySkillNodeCanConnectToSlot(emptyNode);

            foreach (var u in InventoryComponentUnits)
            {
                SkillNode cm = u.SkillNode;
                u.SetCompatibleState(SkillNodeEx.CanConnect(parent, cm, slotIdx) switch
                {
                    ConnectCheck.Success => CompatibleState.Compatible,
                    ConnectCheck.ChildCountLimit => CompatibleState.Compatible,
                    _ => CompatibleState.NotCompatible
                });
            }
        }

        private void ShowSkillNodeIconCompatible(SkillNode node)
        {
            SkillNodeInventoryScroll.ShowSkillNodeIconCompatible(node);
        }

        /// <summary>
        /// Tints each component by whether it could replace the given map node, using the same
        /// three-way mapping as the map tint.
        /// </summary>
        private void ShowSkillNodeComponentCompatible(SkillNode node)
        {
            foreach (var u in InventoryComponentUnits)
            {
                u.SetCompatibleState(SkillNodeEx.SkillNodeCanReplace(u.SkillNode, node) switch
                {
                    ReplaceableCheck.ReplacedToInventory => CompatibleState.PartlyCompatible,
                    ReplaceableCheck.TotallyReplaced => CompatibleState.Compatible,
                    _ => CompatibleState.NotCompatible
                });
            }
        }

        /// <summary>
        /// Passed to the map drawer, which applies it to each map icon it creates, so every map
        /// icon drives the map drag and click handlers.
        /// </summary>
        private void SetSkillNodeUnitEvent(SkillNodeIcon nodeUnit)
        {
            nodeUnit.Action_OnBeginDrag = OnBeginDragSkillNodeUnit;
            nodeUnit.Action_OnDrag = OnDragSkillNodeUnit;
            nodeUnit.Action_OnEndDrag = OnEndDragSkillNodeUnit;
            nodeUnit.Action_OnClickIconBtn = OnClickSkillNodeUnit;
        }

        /// <summary>
        /// Starts a map drag in one of three ways. Brain icons never start one. If a component is
        /// selected and SkillNodeEx.IsParent(selected component's node, dragged node, true) holds,
        /// the selected component is dragged. With group mode on and children present, the icon is
        /// dragged as a component. Otherwise it is dragged as a single node.
        /// </summary>
        private void OnBeginDragSkillNodeUnit(SkillNodeIcon nodeUnit)
        {
            if (nodeUnit.SkillNode.SkillBigNodeType == SkillBigNodeType.Brain)
                return;
            if (CurrentMouseOpState == MouseOpState.SelectNodeComponent && SkillNodeEx.IsParent(CurrentSelectMapNodeComponent.SkillNode, nodeUnit.SkillNode, true))
            {
                CurrentDragMapSkillNodeComponent = CurrentSelectMapNodeComponent;
                SetMouseOperationState(MouseOpState.DragSkillNodeComponentSet);
            }
            else if (groupOpEnabled && nodeUnit.SkillNode.CurChildCount > 0)
            {
                CurrentDragMapSkillNodeComponent = nodeUnit;
                SetMouseOperationState(MouseOpState.DragSkillNodeComponentSet);
            }
            else
            {
                CurrentDragMapSkillNode = nodeUnit;
                SetMouseOperationState(MouseOpState.DragSkillNodeUnit);
            }
        }

        /// <summary>
        /// Runs on each drag event. It ignores the icon argument in favour of the stored drag
        /// subject and hit-tests only the topmost object under the pointer to update highlights and
        /// the floating tint.
        /// </summary>
        private void OnDragSkillNodeUnit(SkillNodeIcon nodeUnit, PointerEventData pointerEvent)
        {
            if (CurrentMouseOpState == MouseOpState.DragSkillNodeUnit)
            {
                nodeUnit = CurrentDragMapSkillNode;
            }
            else if (CurrentMouseOpState == MouseOpState.DragSkillNodeComponentSet)
            {
                nodeUnit = CurrentDragMapSkillNodeComponent;
            }
            else
                return;

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEvent, results);
            if (results.Count == 0)
                return;

            GameObject objBelowMouse = results[0].gameObject;

            // GetComponentInParent lets a hit on any child graphic of a drop area count as that
            // area.
            DisconnectArea area = objBelowMouse.GetComponentInParent<DisconnectArea>();
            if (area != null)
            {
                foreach (var item in disconnectAreas)
                    item.UpdateHighlight(item == area);
            }
            else
            {
                foreach (var item in disconnectAreas)
                    item.UpdateHighlight(false);
            }

            SkillNodeIcon icon = objBelowMouse.GetComponentInParent<SkillNodeIcon>();
            // Hovering a different default-mode map icon marks it as the drop position. The drop
            // is shown as not accepted when no replace is possible, or when a replace that sends
            // the target to the inventory would act on a node that IsParent(src, target, false)
            // places under the source.
            if (icon != null && icon.CurMode == SkillNodeIcon.Mode.Default && icon.SkillNode != nodeUnit.SkillNode)
            {
                SkillNode srcSkillNode = nodeUnit.SkillNode;
                SkillNode targetSkillNode = icon.SkillNode;
                ShowMapSkillNodeSelect(n => n.SkillNode == srcSkillNode ? NodeSelState.Selected : (n == icon ? NodeSelState.PositionSelected : NodeSelState.Default));
                ReplaceableCheck r = SkillNodeEx.SkillNodeCanReplace(srcSkillNode, targetSkillNode);
                PointerFloating.SetDraggingReplaceState(r == ReplaceableCheck.None || (r == ReplaceableCheck.ReplacedToInventory && SkillNodeEx.IsParent(srcSkillNode, targetSkillNode, false))
                    ? DraggingReplaceState.NotCompatible : DraggingReplaceState.Compatible);
            }
            else
            {
                // Over a slot, only a clean Success counts as accepted here. A slot blocked only
                // by the child limit shows NotCompatible while hovered, even though
                // ShowAvailableSlotToMapNode tints it Available.
                SkillNodeSlotUnit slot = objBelowMouse.GetComponentInParent<SkillNodeSlotUnit>();
                if (slot != null)
                {
                    ShowMapSkillNodeSlotSelect(s => s == slot ? NodeSelState.PositionSelected : NodeSelState.Default);
                    PointerFloating.SetDraggingReplaceState(SkillNodeEx.CanConnect(slot.EmptyNode.ParentNode, nodeUnit.SkillNode, slot.EmptyNode.ChildIndex, true) == ConnectCheck.Success
                        ? DraggingReplaceState.Compatible : DraggingReplaceState.NotCompatible);
                }
                else
                {
                    PointerFloating.SetDraggingReplaceState(DraggingReplaceState.Default);
                    ShowMapSkillNodeSelect(n => n.SkillNode == nodeUnit.SkillNode ? NodeSelState.Selected : NodeSelState.Default);
                }
            }
        }

        /// <summary>
        /// On drop, walks every raycast hit front to back. The first disconnect area, slot or map
        /// icon found decides the action. Whatever happens, the mouse state is reset at the end.
        /// </summary>
        private void OnEndDragSkillNodeUnit(SkillNodeIcon nodeUnit, PointerEventData pointerEvent)
        {
            if (CurrentMouseOpState == MouseOpState.DragSkillNodeUnit)
            {
                nodeUnit = CurrentDragMapSkillNode;
            }
            else if (CurrentMouseOpState == MouseOpState.DragSkillNodeComponentSet)
            {
                nodeUnit = CurrentDragMapSkillNodeComponent;
            }
            else
                return;

            List<RaycastResult> results = new();
            EventSystem.current.RaycastAll(pointerEvent, results);
            for (int i = 0; i < results.Count; i++)
            {
                RaycastResult result = results[i];
                GameObject objBelowMouse = result.gameObject;
                DisconnectArea disconnect = objBelowMouse.GetComponentInParent<DisconnectArea>();
                if (disconnect != null)
                {
                    // A Unit area disconnects with includeInside true and a Component area with
                    // false. A drop area of any other type ends the walk without an action.
                    if (disconnect.Type == DisconnectType.Unit)
                        DisconnectSkillNode(nodeUnit, true);
                    else if (disconnect.Type == DisconnectType.Component)
                        DisconnectSkillNode(nodeUnit, false);
                    break;
                }

                SkillNodeSlotUnit slotUnit = objBelowMouse.GetComponentInParent<SkillNodeSlotUnit>();
                if (slotUnit != null)
                {
                    // ChangeConnectFromMapToSlot and ReplaceSkillNodeFromMap read
                    // CurrentMouseOpState to choose single or component handling, so they must run
                    // before the reset below.
                    ChangeConnectFromMapToSlot(nodeUnit, slotUnit);
                    break;
                }

                SkillNodeIcon icon = objBelowMouse.GetComponentInParent<SkillNodeIcon>();
                if (icon != null && icon.CurMode == SkillNodeIcon.Mode.Default)
                {
                    // Dropping a node onto its own icon does nothing.
                    if (icon.SkillNode == nodeUnit.SkillNode)
                        break;
                    ReplaceSkillNodeFromMap(nodeUnit, icon);
                    break;
                }
            }

            SetMouseOpStateDefault();
        }

        /// <summary>
        /// A click selects the node alone, or, with group mode held and children present, selects
        /// it as a component.
        /// </summary>
        private void OnClickSkillNodeUnit(SkillNodeIcon nodeUnit)
        {
            if (groupOpEnabled && nodeUnit.SkillNode.CurChildCount > 0)
            {
                CurrentSelectMapNodeComponent = nodeUnit;
                SetMouseOperationState(MouseOpState.SelectNodeComponent);
            }
            else
            {
                CurrentSelectMapSkillNode = nodeUnit;
                SetMouseOperationState(MouseOpState.SelectSkillNodeUnit);
            }
        }

        private void OnEnterSkillNodeUnit(SkillNodeIcon nodeUnit)
        {
        }

        /// <summary>
        /// Passed to the drawer so each empty slot reports its clicks here.
        /// </summary>
        private void SetSkillNodeSlotUnitEvent(SkillNodeSlotUnit slotUnit)
        {
            slotUnit.Action_OnClickSlotBtn = OnClickSkillNodeSlotUnit;
        }

        private void OnClickSkillNodeSlotUnit(SkillNodeSlotUnit slotUnit)
        {
            CurrentSelectSkillNodeSlot = slotUnit;
            SetMouseOperationState(MouseOpState.SelectSkillNodeSlotUnit);
        }

        /// <summary>
        /// Wired by the inventory scroll on every icon it fills, so pooled icons pick up current
        /// handlers after each rebuild.
        /// </summary>
        private void SetSkillNodeIconEvent(SkillNodeIcon icon)
        {
            icon.Action_OnBeginDrag = OnBeginDragSkillNodeIcon;
            icon.Action_OnDrag = OnDragSkillNodeIcon;
            icon.Action_OnEndDrag = OnEndDragSkillNodeIcon;
            icon.Action_OnPointerEnter = OnPointerEnterSkillNodeIcon;
            icon.Action_OnClickIconBtn = OnClickSkillNodeIcon;
        }

        private void OnBeginDragSkillNodeIcon(SkillNodeIcon icon)
        {
            // The node is stored rather than the icon, because the inventory list can be rebuilt
            // during the operation.
            CurrentDragInventorySkillNode = icon.SkillNode;
            SetMouseOperationState(MouseOpState.DragInventorySkillNodeIcon);
            // The Drag state case does not mark the source icon, so the selection mark is added
            // here after the state change.
            ShowInventoryIconSelect(CurrentDragInventorySkillNode, NodeSelState.Selected);
        }

        /// <summary>
        /// Highlights the drop target under the pointer for an inventory node drag. Any replace
        /// result other than None counts as accepted, since an inventory node cannot conflict with
        /// its own position on the map.
        /// </summary>
        private void OnDragSkillNodeIcon(SkillNodeIcon draggedIcon, PointerEventData pointerEvent)
        {
            if (CurrentMouseOpState != MouseOpState.DragInventorySkillNodeIcon && CurrentMouseOpState != MouseOpState.DragInventoryComponentSetUnit)
                return;

            SkillNode dragged = CurrentDragInventorySkillNode;
            List<RaycastResult> results = new();
            EventSystem.current.RaycastAll(pointerEvent, results);
            if (results.Count == 0)
                return;

            GameObject objBelowMouse = results[0].gameObject;
            SkillNodeIcon icon = objBelowMouse.GetComponentInParent<SkillNodeIcon>();
            if (icon != null && icon.CurMode == SkillNodeIcon.Mode.Default)
            {
                ShowMapSkillNodeSelect(n => n == icon ? NodeSelState.PositionSelected : NodeSelState.Default);
                ReplaceableCheck r = SkillNodeEx.SkillNodeCanReplace(dragged, icon.SkillNode);
                PointerFloating.SetDraggingReplaceState(r == ReplaceableCheck.None ? DraggingReplaceState.NotCompatible : DraggingReplaceState.Compatible);
            }
            else
            {
                SkillNodeSlotUnit slot = objBelowMouse.GetComponentInParent<SkillNodeSlotUnit>();
                if (slot != null)
                {
                    ShowMapSkillNodeSlotSelect(s => s == slot ? NodeSelState.PositionSelected : NodeSelState.Default);
                    PointerFloating.SetDraggingReplaceState(SkillNodeEx.CanConnect(slot.EmptyNode.ParentNode, dragged, slot.EmptyNode.ChildIndex) == ConnectCheck.Success
                        ? DraggingReplaceState.Compatible : DraggingReplaceState.NotCompatible);
                }
                else
                {
                    PointerFloating.SetDraggingReplaceState(DraggingReplaceState.Default);
                    ShowMapSkillNodeSelect(n => NodeSelState.Default);
                    ShowMapSkillNodeSlotSelect(s => NodeSelState.Default);
                }
            }
        }

        /// <summary>
        /// Drop from the single inventory. Only slots and default-mode map icons are targets;
        /// disconnect areas are not shown for inventory drags.
        /// </summary>
        private void OnEndDragSkillNodeIcon(SkillNodeIcon icon, PointerEventData pointerEvent)
        {
            if (CurrentMouseOpState != MouseOpState.DragInventorySkillNodeIcon)
                return;

            List<RaycastResult> results = new();
            EventSystem.current.RaycastAll(pointerEvent, results);
            for (int i = 0; i < results.Count; i++)
            {
                RaycastResult result = results[i];
                GameObject objBelowMouse = result.gameObject;

                SkillNodeSlotUnit slotUnit = objBelowMouse.GetComponentInParent<SkillNodeSlotUnit>();
                if (slotUnit != null)
                {
                    ConnectFromInventory(CurrentDragInventorySkillNode, slotUnit);
                    break;
                }

                SkillNodeIcon nodeUnit = objBelowMouse.GetComponentInParent<SkillNodeIcon>();
                if (nodeUnit != null && nodeUnit.CurMode == SkillNodeIcon.Mode.Default)
                {
                    ReplaceSkillNodeFromInventoryNodeUnit(CurrentDragInventorySkillNode, nodeUnit);
                    break;
                }
            }

            SetMouseOpStateDefault();
        }

        private void OnPointerEnterSkillNodeIcon(SkillNodeIcon icon)
        {
        }

        private void OnClickSkillNodeIcon(SkillNodeIcon icon)
        {
            CurrentSelectInventorySkillNode = icon.SkillNode;
            SetMouseOperationState(MouseOpState.SelectInventorySkillNodeIcon);
        }

        /// <summary>
        /// Wired on each component unit as it is built in ShowInventoryComponentList.
        /// </summary>
        private void SetNodeComponentUnitEvent(NodeComponentUnit unit)
        {
            unit.Action_OnBeginDrag = OnBeginDragNodeComponentUnit;
            unit.Action_OnDrag = OnDragNodeComponentUnit;
            unit.Action_OnEndDrag = OnEndDragNodeComponentUnit;
            unit.Action_OnPointerEnter = OnPointerEnterNodeComponentUnit;
            unit.Action_OnClickUnitBtn = OnClickNodeComponentUnit;
            unit.Action_OnClickSplitBtn = OnClickNodeComponentUnitSplit;
        }

        private void OnBeginDragNodeComponentUnit(NodeComponentUnit unit)
        {
            CurrentDragInventoryComponentSet = unit;
            SetMouseOperationState(MouseOpState.DragInventoryComponentSetUnit);
        }

        /// <summary>
        /// Highlight pass for a component drag. The component's own root icon on the map keeps the
        /// Selected mark and is skipped as a target.
        /// </summary>
        private void OnDragNodeComponentUnit(NodeComponentUnit unit, PointerEventData pointerEvent)
        {
            if (CurrentMouseOpState != MouseOpState.DragInventorySkillNodeIcon && CurrentMouseOpState != MouseOpState.DragInventoryComponentSetUnit)
                return;

            List<RaycastResult> results = new();
            EventSystem.current.RaycastAll(pointerEvent, results);
            if (results.Count == 0)
                return;

            GameObject objBelowMouse = results[0].gameObject;
            SkillNodeIcon icon = objBelowMouse.GetComponentInParent<SkillNodeIcon>();
            if (icon != null && icon.CurMode == SkillNodeIcon.Mode.Default && icon.SkillNode != unit.SkillNode)
            {
                ShowMapSkillNodeSelect(n => n.SkillNode == unit.SkillNode ? NodeSelState.Selected : (n == icon ? NodeSelState.PositionSelected : NodeSelState.Default));
                ReplaceableCheck r = SkillNodeEx.SkillNodeCanReplace(unit.SkillNode, icon.SkillNode);
                PointerFloating.SetDraggingReplaceState(r == ReplaceableCheck.None ? DraggingReplaceState.NotCompatible : DraggingReplaceState.Compatible);
            }
            else
            {
                SkillNodeSlotUnit slot = objBelowMouse.GetComponentInParent<SkillNodeSlotUnit>();
                if (slot != null)
                {
                    ShowMapSkillNodeSlotSelect(s => s == slot ? NodeSelState.PositionSelected : NodeSelState.Default);
                    PointerFloating.SetDraggingReplaceState(SkillNodeEx.CanConnect(slot.EmptyNode.ParentNode, unit.SkillNode, slot.EmptyNode.ChildIndex) == ConnectCheck.Success
                        ? DraggingReplaceState.Compatible : DraggingReplaceState.NotCompatible);
                }
                else
                {
                    PointerFloating.SetDraggingReplaceState(DraggingReplaceState.Default);
                    ShowMapSkillNodeSelect(n => n.SkillNode == unit.SkillNode ? NodeSelState.Selected : NodeSelState.Default);
                    ShowMapSkillNodeSlotSelect(s => NodeSelState.Default);
                }
            }
        }

        /// <summary>
        /// Drop from the component inventory. A slot connects the whole component, and a
        /// default-mode map icon is replaced by it.
        /// </summary>
        private void OnEndDragNodeComponentUnit(NodeComponentUnit unit, PointerEventData pointerEvent)
        {
            if (CurrentMouseOpState != MouseOpState.DragInventoryComponentSetUnit)
                return;

            List<RaycastResult> results = new();
            EventSystem.current.RaycastAll(pointerEvent, results);
            for (int i = 0; i < results.Count; i++)
            {
                RaycastResult result = results[i];
                GameObject objBelowMouse = result.gameObject;

                SkillNodeSlotUnit slotUnit = objBelowMouse.GetComponentInParent<SkillNodeSlotUnit>();
                if (slotUnit != null)
                {
                    ConnectFromComponentInventory(unit, slotUnit);
                    break;
                }

                SkillNodeIcon icon = objBelowMouse.GetComponentInParent<SkillNodeIcon>();
                if (icon != null && icon.CurMode == SkillNodeIcon.Mode.Default)
                {
                    ReplaceSkillNodeFromInventoryComponentSet(unit, icon);
                    break;
                }
            }

            SetMouseOpStateDefault();
        }

        private void OnPointerEnterNodeComponentUnit(NodeComponentUnit unit)
        {
        }

        private void OnClickNodeComponentUnit(NodeComponentUnit unit)
        {
            CurrentSelectComponentSet = unit;
            SetMouseOperationState(MouseOpState.SelectInventoryComponentSetUnit);
        }

        /// <summary>
        /// Splitting acts immediately, outside the mouse state machine.
        /// </summary>
        private void OnClickNodeComponentUnitSplit(NodeComponentUnit unit)
        {
            SplitNodeComponent(unit);
        }
        #endregion
        /// <summary>
        /// Fed by the component-op hotkey, true while held. It is read at the moment of each click
        /// or drag start.
        /// </summary>
        private void OnSetSkillNodeComponentOpState(bool b)
        {
            groupOpEnabled = b;
        }

        #region Drag Layer
        private Vector2 startDragMapPos;
        private Vector2 startMapPosition;
        private void OnBeginDragMapDragLayer(Vector2 v2)
        {
            // Records the pointer and map positions at drag start. Each drag step measures its
            // delta from these.
            startDragMapPos = v2;
            startMapPosition = WorkshopAreaTrans.anchoredPosition;
        }

        private void OnDraggingMapDragLayer(Vector2 v2)
        {
            var offset = v2 - startDragMapPos;
            // Converts the screen-pixel delta to a 960 by 540 reference space. On a 1920 by 1080
            // screen a 100 pixel drag moves the map 50 units.
            offset = new Vector2(offset.x / Screen.width * 960, offset.y / Screen.height * 540); //像素
            SetMapAnchoredPosition(startMapPosition + offset);
            // Re-bases after each step, so the next delta is incremental. If the map hit a limit,
            // startMapPosition takes the clamped position, so reversing direction moves the map at
            // once.
            startDragMapPos = v2;
            startMapPosition = WorkshopAreaTrans.anchoredPosition;
        }

        /// <summary>
        /// Relative pan used after edits to keep the touched spot in place. It goes through the
        /// same clamp as every other move.
        /// </summary>
        private void MoveMapAnchoredPosition(Vector2 offset)
        {
            Vector2 newPosition = WorkshopAreaTrans.anchoredPosition + offset;
            SetMapAnchoredPosition(newPosition);
        }

        /// <summary>
        /// Clamps into RectLimit, applies the position, then refreshes lines and background. If
        /// Item1 exceeds Item2, the second check wins and x settles at Item2.
        /// </summary>
        private void SetMapAnchoredPosition(Vector2 position)
        {
            if (position.x < RectLimit.Item1)
                position.x = RectLimit.Item1;
            if (position.x > RectLimit.Item2)
                position.x = RectLimit.Item2;
            if (position.y > RectLimit.Item3)
                position.y = RectLimit.Item3;
            if (position.y < RectLimit.Item4)
                position.y = RectLimit.Item4;

            WorkshopAreaTrans.anchoredPosition = position;

            foreach (var line in SkillNodeLineUnits)
            {
                // Lines are refreshed after every move, since their placement depends on the map
                // position.
                line.UpdateOnUI();
            }

            UpdateBgAndFrameUVAccordingToMap();
        }

        private void UpdateBgAndFrameUVAccordingToMap()
        {
            Vector2 pos = WorkshopAreaTrans.anchoredPosition;
            // Background UV offset is minus the position over the texture size. Panning x to -256
            // with a 512 pixel texture gives a u offset of 0.5. Width and height 2 tile the
            // texture twice across the image.
            AreaBgImg.uvRect = new Rect(-pos.x / areaBgSize.x, -pos.y / areaBgSize.y, 2, 2);
            // The frames scroll only horizontally in UV. Their vertical placement follows the map
            // through anchoredPosition plus the offsets computed in ShowSkillWorkshop.
            AreaTopImg.uvRect = new Rect(-pos.x / areaBgSize.x, 0, 2, 1);
            AreaBotImg.uvRect = new Rect(-pos.x / areaBgSize.x, 0, 2, 1);
            AreaTopImg.rectTransform.anchoredPosition = new Vector2(0, pos.y + TopFrameOffset);
            AreaBotImg.rectTransform.anchoredPosition = new Vector2(0, pos.y + BottomFrameOffset);
        }
        #endregion

        #region UI Objs
        /// <summary>
        /// Marks an inventory node and clears every component mark, so only one inventory item
        /// looks selected. A real selection also unmarks the brain.
        /// </summary>
        private void ShowInventoryIconSelect(SkillNode node, NodeSelState state)
        {
            SkillNodeInventoryScroll.ShowInventoryIconSelect(node, state);
            foreach (var u in InventoryComponentUnits)
                u.SetSelState(NodeSelState.Default);
            if (state == NodeSelState.Selected)
                SetBrainDefault();
        }

        /// <summary>
        /// Marks one component and clears the node icons and the brain. Passing ReplaceSelected
        /// gives the gamepad's destination look.
        /// </summary>
        private void ShowInventoryComponentSelect(NodeComponentUnit componentUnit, NodeSelState state)
        {
            SkillNodeInventoryScroll.SetSkillNodeIconDefault();
            foreach (var u in InventoryComponentUnits)
                u.SetSelState(u == componentUnit ? state : NodeSelState.Default);
            SetBrainDefault();
        }

        private void ShowBrainSelect()
        {
            BrainNodeUnit.SetSelState(NodeSelState.Selected);
        }

        private void SetBrainDefault()
        {
            BrainNodeUnit.SetSelState(NodeSelState.Default);
        }

        /// <summary>
        /// Marks one map icon with the given state and resets all others. A Selected mark also
        /// unmarks the brain.
        /// </summary>
        private void ShowMapSkillNodeSelect(SkillNodeIcon nodeUnit, NodeSelState state)
        {
            foreach (var n in SkillNodeIcons)
            {
                n.SetSelState(n == nodeUnit ? state : NodeSelState.Default);
            }

            if (state == NodeSelState.Selected)
                SetBrainDefault();
        }

        /// <summary>
        /// Per-icon version used during drags: the callback decides each icon's mark. Any icon
        /// ending Selected unmarks the brain.
        /// </summary>
        private void ShowMapSkillNodeSelect(System.Func<SkillNodeIcon, NodeSelState> getState)
        {
            foreach (var n in SkillNodeIcons)
            {
                var result = getState(n);
                n.SetSelState(result);
                if (result == NodeSelState.Selected)
                    SetBrainDefault();
            }
        }

        /// <summary>
        /// Slot counterpart of ShowMapSkillNodeSelect: one slot gets the state and the rest are
        /// reset.
        /// </summary>
        private void ShowMapSkillNodeSlotSelect(SkillNodeSlotUnit slotUnit, NodeSelState state)
        {
            foreach (var n in SkillNodeSlotUnits)
            {
                n.SetSelState(n == slotUnit ? state : NodeSelState.Default);
            }

            if (state == NodeSelState.Selected)
                SetBrainDefault();
        }

        /// <summary>
        /// Per-slot callback version, used to mark the hovered slot or to clear all slots.
        /// </summary>
        private void ShowMapSkillNodeSlotSelect(System.Func<SkillNodeSlotUnit, NodeSelState> getState)
        {
            foreach (var n in SkillNodeSlotUnits)
            {
                var result = getState(n);
                n.SetSelState(result);
                if (result == NodeSelState.Selected)
                    SetBrainDefault();
            }
        }

        private void ShowMapNodeComponentSelect(SkillNodeIcon icon)
        {
            MapComponentSelectFrame.ShowData(icon);
        }
        #endregion

        #region Operation
        /// <summary>
        /// Disconnects a map node, or its subtree when includeInside is true, and redraws. The icon
        /// position and the node's child index in its parent are captured first because the node
        /// leaves the map. The map is then shifted so the slot now in that position appears where
        /// the node was.
        /// </summary>
        public void DisconnectSkillNode(SkillNodeIcon nodeUnit, bool includeInside)
        {
            var srcNode = nodeUnit.SkillNode;
            var oldParent = srcNode.ParentNode;
            Vector2 firstPos = nodeUnit.Rect.anchoredPosition;

            // The index in the old parent identifies the slot that will be left behind. It must be
            // read before the manager changes the parent's children.
            int index = Array.IndexOf(oldParent.GetChildNode, srcNode);
            SingletonObj<SkillNodeManager>.I.DisconnectSkillNode(Player, srcNode, includeInside);
            ShowUIInternal();
            RectTransform p = SkillNodeSlotUnits.Find(u => u.EmptyNode.ParentNode == oldParent && u.EmptyNode.ChildIndex == index).Rect;
            Vector2 secondPos = p.anchoredPosition;
            // Moves by old position minus new. A node at (300, -100) whose slot is redrawn at
            // (350, -100) shifts the map by (-50, 0), putting the slot on the node's old screen
            // spot, within RectLimit.
            MoveMapAnchoredPosition(firstPos - secondPos);
            RefreshNodeInfoIfActive();
        }

        /// <summary>
        /// Connects an inventory node into a slot and reports success. The gamepad flow uses the
        /// result to decide whether to step back.
        /// </summary>
        public bool ConnectFromInventory(SkillNode dragged, SkillNodeSlotUnit slotUnit)
        {
            SkillNode parent = slotUnit.EmptyNode.ParentNode;
            int newSlotIdx = slotUnit.EmptyNode.ChildIndex;
            SkillNode child = dragged;

            var result = SingletonObj<SkillNodeManager>.I.ConnectFromInventory(Player, parent, child, newSlotIdx);
            if (result == ConnectCheck.Success)
            {
                // The slot's position is captured before the redraw, because the redraw may reuse
                // or move that slot unit.
                Vector2 firstPos = slotUnit.Rect.anchoredPosition;
                // Redraws piece by piece rather than through ShowUIInternal, refreshing the node
                // list with Refresh rather than Setup, then resets the mouse state.
                ShowBrain(false);
                ShowSkillWorkshop();
                RefreshSkillNodeInventory();
                ShowInventoryComponentList();
                SetMouseOpStateDefault();
                // After the redraw, the new child's icon is found by node and the map is shifted
                // so it sits where the slot was.
                RectTransform c = SkillNodeIcons.Find(u => u.SkillNode == child)?.Rect;
                Vector2 secondPos = c.anchoredPosition;
                MoveMapAnchoredPosition(firstPos - secondPos);
                RefreshNodeInfoIfActive();
                PlayOpSE();

                //二生体升级引导
                if (ParameterCal.GetSkillNodeAttenuation(parent, Player) < 0)
                {
                    UITutorial.AutoShowUI(UITutorial.ShowTime.NodeAttenuation);
                }
            }
            else
            {
                // Feedback by result. AlreadyConnected and ChildExisted are silent.
                // ChildCountLimit shows the limit tip and plays the limit animation on the current
                // brain's tab. SameNodeType and ErrorInterface show the incompatibility tip. Other
                // results are silent.
                switch (result)
                {
                    case ConnectCheck.Success:
                    case ConnectCheck.AlreadyConnected:
                    case ConnectCheck.ChildExisted:
                        break;
                    case ConnectCheck.ChildCountLimit:
                        this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("超出节点数量限制提示"));
                        BrainPageIcons[SkillIndex].PlayLimitAni();
                        break;
                    case ConnectCheck.SameNodeType:
                    case ConnectCheck.ErrorInterface:
                        this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("器官不兼容提示"));
                        break;
                }
            }

            return result == ConnectCheck.Success;
        }

        /// <summary>
        /// Connects a whole component from its inventory into a slot. Success follows the full
        /// redraw path and keeps the component's root under the old slot position.
        /// </summary>
        public bool ConnectFromComponentInventory(NodeComponentUnit unit, SkillNodeSlotUnit slotUnit)
        {
            SkillNode parent = slotUnit.EmptyNode.ParentNode;
            int newSlotIdx = slotUnit.EmptyNode.ChildIndex;
            SkillNode child = unit.SkillNode;

            var result = SingletonObj<SkillNodeManager>.I.ConnectFromComponentInventory(Player, parent, child, newSlotIdx);
            if (result == ConnectCheck.Success)
            {
                Vector2 firstPos = slotUnit.Rect.anchoredPosition;
                ShowUIInternal();
                RectTransform c = SkillNodeIcons.Find(u => u.SkillNode == child)?.Rect;
                Vector2 secondPos = c.anchoredPosition;
                MoveMapAnchoredPosition(firstPos - secondPos);
                RefreshNodeInfoIfActive();
                PlayOpSE();
            }
            else
            {
                // Same feedback as for single nodes, except that SameNodeType is silent here.
                switch (result)
                {
                    case ConnectCheck.Success:
                    case ConnectCheck.AlreadyConnected:
                    case ConnectCheck.ChildExisted:
                    case ConnectCheck.SameNodeType:
                        break;
                    case ConnectCheck.ChildCountLimit:
                        this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("超出节点数量限制提示"));
                        BrainPageIcons[SkillIndex].PlayLimitAni();
                        break;
                    case ConnectCheck.ErrorInterface:
                        this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("器官不兼容提示"));
                        break;
                }
            }

            return result == ConnectCheck.Success;
        }

        /// <summary>
        /// Replaces a map node with an inventory node. On success the view is redrawn and shifted
        /// so the new node sits where the replaced one was.
        /// </summary>
        public bool ReplaceSkillNodeFromInventoryNodeUnit(SkillNode dragged, SkillNodeIcon nodeUnit)
        {
            var srcNode = dragged;
            var targetNode = nodeUnit.SkillNode;

            bool b = SingletonObj<SkillNodeManager>.I.ReplaceSkillNodeFromInventoryNode(Player, srcNode, targetNode, out string failReason);
            if (b)
            {
                Vector2 firstPos = nodeUnit.Rect.anchoredPosition;
                ShowBrain(false);
                ShowSkillWorkshop();
                RefreshSkillNodeInventory();
                ShowInventoryComponentList();
                SetMouseOpStateDefault();
                RectTransform c = SkillNodeIcons.Find(u => u.SkillNode == srcNode)?.Rect;
                Vector2 secondPos = c.anchoredPosition;
                MoveMapAnchoredPosition(firstPos - secondPos);
                RefreshNodeInfoIfActive();
                PlayOpSE();
            }
            else
            {
                // Only the "notcompatible" reason maps to a localized tip; any other reason shows
                // the literal "missing tip" text.
                string failTip = "missing tip";
                if (failReason == "notcompatible")
                    failTip = CsvLocalizeMiscExt.Localize("器官不兼容提示");
                this.ShowGeneralTip(failTip);
            }

            return b;
        }

        /// <summary>
        /// Replaces a map node with an inventory component, keeping the component's root under the
        /// replaced node's screen position.
        /// </summary>
        public bool ReplaceSkillNodeFromInventoryComponentSet(NodeComponentUnit componentUnit, SkillNodeIcon nodeUnit)
        {
            var srcNode = componentUnit.SkillNode;
            var targetNode = nodeUnit.SkillNode;

            bool b = SingletonObj<SkillNodeManager>.I.ReplaceSkillNodeFromInventoryComponentSet(Player, srcNode, targetNode, out string failReason);
            if (b)
            {
                Vector2 firstPos = nodeUnit.Rect.anchoredPosition;
                ShowUIInternal();
                RectTransform c = SkillNodeIcons.Find(u => u.SkillNode == srcNode)?.Rect;
                Vector2 secondPos = c.anchoredPosition;
                MoveMapAnchoredPosition(firstPos - secondPos);
                RefreshNodeInfoIfActive();
                PlayOpSE();
            }
            else
            {
                string failTip = "missing tip";
                // A child limit reason also plays the limit animation on the current brain tab, as
                // in the connect paths.
                switch (failReason)
                {
                    case "childcountlimit":
                        failTip = CsvLocalizeMiscExt.Localize("超出节点数量限制提示");
                        BrainPageIcons[SkillIndex].PlayLimitAni();
                        break;
                    case "notcompatible":
                        failTip = CsvLocalizeMiscExt.Localize("器官不兼容提示");
                        break;
                }
                this.ShowGeneralTip(failTip);
            }

            return b;
        }

        /// <summary>
        /// Moves a map node, or a map component when a component drag is in progress, into an empty
        /// slot. The branch is chosen by the mouse state, so this is only reachable from a mouse
        /// drop.
        /// </summary>
        private void ChangeConnectFromMapToSlot(SkillNodeIcon nodeUnit, SkillNodeSlotUnit slotUnit)
        {
            var node = nodeUnit.SkillNode;
            if (CurrentMouseOpState == MouseOpState.DragSkillNodeUnit)
            {
                var result = SingletonObj<SkillNodeManager>.I.ChangeConnectFromMapSkillNodeToSlot(Player, node, slotUnit.EmptyNode);
                if (result == ConnectCheck.Success)
                {
                    Vector2 firstPos = slotUnit.Rect.anchoredPosition;
                    ShowUIInternal();
                    RectTransform p = SkillNodeIcons.Find(u => u.SkillNode == node)?.Rect;
                    Vector2 secondPos = p.anchoredPosition;
                    MoveMapAnchoredPosition(firstPos - secondPos);
                    RefreshNodeInfoIfActive();
                    PlayOpSE();
                }
                else if (result > ConnectCheck.SameNodeType) //2X4的提示已被直接禁止排除 //错误接口类型暂时留着
                {
                    switch (result)
                    {
                        case ConnectCheck.ChildCountLimit:
                            this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("超出节点数量限制提示"));
                            BrainPageIcons[SkillIndex].PlayLimitAni();
                            break;
                    }
                }
            }
            else if (CurrentMouseOpState == MouseOpState.DragSkillNodeComponentSet)
            {
                var result = SingletonObj<SkillNodeManager>.I.ChangeConnectFromMapNodeComponentToSlot(Player, node, slotUnit.EmptyNode);
                if (result == ConnectCheck.Success)
                {
                    Vector2 firstPos = slotUnit.Rect.anchoredPosition;
                    ShowUIInternal();
                    RectTransform p = SkillNodeIcons.Find(u => u.SkillNode == node)?.Rect;
                    Vector2 secondPos = p.anchoredPosition;
                    MoveMapAnchoredPosition(firstPos - secondPos);
                    RefreshNodeInfoIfActive();
                    PlayOpSE();
                }
                else if (result > ConnectCheck.SameNodeType)
                {
                    switch (result)
                    {
                        case ConnectCheck.ChildCountLimit:
                            this.ShowGeneralTip(CsvLocalizeMiscExt.Localize("超出节点数量限制提示"));
                            BrainPageIcons[SkillIndex].PlayLimitAni();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Swaps or replaces a map target with a dragged map node or component, chosen by the
        /// current drag state. On success the view is redrawn and shifted so the dragged node lands
        /// where the target was.
        /// </summary>
        private void ReplaceSkillNodeFromMap(SkillNodeIcon nodeUnit, SkillNodeIcon targetUnit)
        {
            if (CurrentMouseOpState == MouseOpState.DragSkillNodeUnit)
            {
                bool b = SingletonObj<SkillNodeManager>.I.ReplaceSkillNodeFromMapSkillNode(Player, nodeUnit.SkillNode, targetUnit.SkillNode, out string failReason);
                if (b)
                {
                    Vector2 firstPos = targetUnit.Rect.anchoredPosition;
                    ShowUIInternal();
                    RectTransform p = SkillNodeIcons.Find(u => u.SkillNode == nodeUnit.SkillNode)?.Rect;
                    Vector2 secondPos = p.anchoredPosition;
                    MoveMapAnchoredPosition(firstPos - secondPos);
                    RefreshNodeInfoIfActive();
                    PlayOpSE();
                }
                else
                {
                    // An empty tip means no message. Only the parent-conflict and incompatibility
                    // reasons produce one.
                    string failTip = string.Empty;
                    switch (failReason)
                    {
                        case "parentconflict":
                            failTip = CsvLocalizeMiscExt.Localize("父子级关系冲突提示");
                            break;
                        case "notcompatible":
                            failTip = CsvLocalizeMiscExt.Localize("器官不兼容提示");
                            break;
                    }
                    if (failTip != string.Empty)
                        this.ShowGeneralTip(failTip);
                }
            }
            else if (CurrentMouseOpState == MouseOpState.DragSkillNodeComponentSet)
            {
                bool b = SingletonObj<SkillNodeManager>.I.ReplaceSkillNodeFromMapNodeComponent(Player, nodeUnit.SkillNode, targetUnit.SkillNode, out string failReason);
                if (b)
                {
                    Vector2 firstPos = targetUnit.Rect.anchoredPosition;
                    ShowUIInternal();
                    RectTransform p = SkillNodeIcons.Find(u => u.SkillNode == nodeUnit.SkillNode)?.Rect;
                    Vector2 secondPos = p.anchoredPosition;
                    MoveMapAnchoredPosition(firstPos - secondPos);
                    RefreshNodeInfoIfActive();
                    PlayOpSE();
                }
                else
                {
                    string failTip = string.Empty;
                    switch (failReason)
                    {
                        case "parentconflict":
                            failTip = CsvLocalizeMiscExt.Localize("父子级关系冲突提示");
                            break;
                        case "notcompatible":
                            failTip = CsvLocalizeMiscExt.Localize("器官不兼容提示");
                            break;
                    }
                    if (failTip != string.Empty)
                        this.ShowGeneralTip(failTip);
                }
            }
        }

        /// <summary>
        /// Recycles a map node, with its subtree when includeChild is true. The yield, the position
        /// and the child index are read before the manager removes the node, then the popup shows
        /// the yield and the map is shifted so the vacated slot sits where the node was.
        /// </summary>
        private void RecycleSkillNodeOnMap(SkillNodeIcon nodeUnit, bool includeChild)
        {
            var node = nodeUnit.SkillNode;
            SkillNode parent = node.ParentNode;
            Vector2 firstPos = nodeUnit.Rect.anchoredPosition;
            int index = Array.IndexOf(parent.GetChildNode, node);
            int num = SkillNodeEx.RecycleCellNum(nodeUnit.SkillNode, Player, includeChild);
            SingletonObj<SkillNodeManager>.I.RecycleConnectedSkillNode(Player, node, includeChild);

            ShowRecycleCellNum(num);

            ShowUIInternal();
            RectTransform p = SkillNodeSlotUnits.Find(s => s.EmptyNode.ParentNode == parent && s.EmptyNode.ChildIndex == index).Rect;
            Vector2 secondPos = p.anchoredPosition;
            MoveMapAnchoredPosition(firstPos - secondPos);

            // In gamepad mode the caller re-applies the gamepad state right after, so the mouse
            // reset is only done for keyboard.
            if (CurInputMode != InputMode.Keyboard)
                return;

            SetMouseOpStateDefault();
        }

        /// <summary>
        /// Recycles a single inventory node, shows its single-node yield, and rebuilds both
        /// inventory lists without touching the map.
        /// </summary>
        private void RecycleSkillNodeInInventory(SkillNode node)
        {
            int num = SkillNodeEx.RecycleCellNum(node, Player, false);
            SingletonObj<SkillNodeManager>.I.RecycleSkillNodeInInventory(Player, node);

            ShowRecycleCellNum(num);

            RefreshSkillNodeInventory();
            ShowInventoryComponentList();

            if (CurInputMode != InputMode.Keyboard)
                return;

            SetMouseOpStateDefault();
        }

        /// <summary>
        /// Recycles a whole component; the yield preview is computed with includeChild true. Both
        /// inventories are rebuilt.
        /// </summary>
        private void RecycleSkillNodeInComponentInventory(NodeComponentUnit componentUnit)
        {
            int num = SkillNodeEx.RecycleCellNum(componentUnit.SkillNode, Player, true);
            SingletonObj<SkillNodeManager>.I.RecycleSkillNodeInComponentInventory(Player, componentUnit.SkillNode);

            ShowRecycleCellNum(num);

            ShowSkillNodeInventory();

            if (CurInputMode != InputMode.Keyboard)
                return;

            SetMouseOpStateDefault();
        }

        /// <summary>
        /// Splits a component through the manager, then rebuilds both inventory lists.
        /// </summary>
        private void SplitNodeComponent(NodeComponentUnit componentUnit)
        {
            SingletonObj<SkillNodeManager>.I.SplitNodeComponent(Player, componentUnit.SkillNode);

            ShowSkillNodeInventory();

            if (CurInputMode != InputMode.Keyboard)
                return;

            SetMouseOpStateDefault();
        }
        #endregion

        #region Common Ops
        #region Refresh Skill Node Information
        /// <summary>
        /// Refreshes the open detail panel after an edit. A closed panel stays closed.
        /// </summary>
        private void RefreshNodeInfoIfActive()
        {
            if (SkillNodeInfoUnit.gameObject.activeSelf)
                SkillNodeInfoUnit.Refresh();
        }

        /// <summary>
        /// Follows the selection only while the panel is open; it never opens the panel.
        /// </summary>
        private void ShowNodeInfoIfActive(SkillNode node)
        {
            if (SkillNodeInfoUnit.gameObject.activeSelf)
                ShowNodeInfo(node);
        }

        /// <summary>
        /// Closes the detail panel and flips its tip. ops -= ops &amp; flag clears one bit whether
        /// or not it was set: Return|HideDetail becomes Return, then ShowDetail is added. In
        /// gamepad mode the show hint appears only when something is targeted.
        /// </summary>
        private void HideNodeInfo()
        {
            SkillNodeInfoUnit.gameObject.SetActive(false);
            WorkshopOpTip.OpDefine ops = WorkshopOpTipPanel.CurOps;
            switch (CurInputMode)
            {
                case InputMode.Keyboard:
                    ops -= ops & WorkshopOpTip.OpDefine.KB_HideDetail;
                    ops |= WorkshopOpTip.OpDefine.KB_ShowDetail;
                    break;
                case InputMode.Gamepad:
                    ops -= ops & WorkshopOpTip.OpDefine.GP_HideDetail;
                    if (CurrentGamepadOpTarget != GamepadOpTarget.None)
                        ops |= WorkshopOpTip.OpDefine.GP_ShowDetail;
                    break;
            }
            WorkshopOpTipPanel.Show(ops);
        }

        /// <summary>
        /// Ignores null, so paths that pass a missing node leave the panel as it is.
        /// ShowEmptyNodeInfo is the route for opening an empty panel.
        /// </summary>
        private void ShowNodeInfo(SkillNode node)
        {
            if (node == null)
                return;

            ShowNodeInfoAndRefreshOps(node);
        }

        /// <summary>
        /// Opens the panel on the node and swaps the show-detail tip for hide-detail, using the
        /// same bit clearing as HideNodeInfo.
        /// </summary>
        private void ShowNodeInfoAndRefreshOps(SkillNode node)
        {
            SkillNodeInfoUnit.gameObject.SetActive(true);
            SkillNodeInfoUnit.SetSkillNode(node);

            WorkshopOpTip.OpDefine ops = WorkshopOpTipPanel.CurOps;
            switch (CurInputMode)
            {
                case InputMode.Keyboard:
                    ops -= ops & WorkshopOpTip.OpDefine.KB_ShowDetail;
                    ops |= WorkshopOpTip.OpDefine.KB_HideDetail;
                    break;
                case InputMode.Gamepad:
                    ops -= ops & WorkshopOpTip.OpDefine.GP_ShowDetail;
                    if (CurrentGamepadOpTarget != GamepadOpTarget.None)
                        ops |= WorkshopOpTip.OpDefine.GP_HideDetail;
                    break;
            }
            WorkshopOpTipPanel.Show(ops);
        }

        /// <summary>
        /// Opens the panel with no node, bypassing the null guard in ShowNodeInfo.
        /// </summary>
        private void ShowEmptyNodeInfo()
        {
            ShowNodeInfoAndRefreshOps(null);
        }
        #endregion

        #region Btn Events
        /// <summary>
        /// Brain selection sits outside the mouse state machine. The state is reset to Default,
        /// then the brain is marked and shown in an open detail panel.
        /// </summary>
        private void OnClickBrainBtn(BrainNodeUnit unit)
        {
            SetMouseOpStateDefault();
            SetNodeMapAndInventoryIconDefault();

            ShowBrainSelect();
            ShowNodeInfoIfActive(unit.BrainNode);
        }

        private void OnClickBasedOnSkillNode()
        {
            SetMouseOperationState(MouseOpState.SelectBasedOnSkillNode);
        }

        /// <summary>
        /// Keyboard only. The gamepad closes through B from the Default state.
        /// </summary>
        private void ClickEscape()
        {
            if (CurInputMode != InputMode.Keyboard)
                return;

            CloseUI();
        }

        /// <summary>
        /// Toggles the detail panel. When opening, it picks the node for the current mouse state or
        /// gamepad target; drag states and a selected map component open nothing.
        /// </summary>
        private void ClickDetailBtn()
        {
            if (SkillNodeInfoUnit.gameObject.activeSelf)
            {
                HideNodeInfo();
                return;
            }

            switch (CurInputMode)
            {
                case InputMode.Keyboard:
                    // Keyboard: an idle state opens an empty panel, and a slot selection shows the
                    // slot's parent node.
                    switch (CurrentMouseOpState)
                    {
                        case MouseOpState.Default:
                            ShowEmptyNodeInfo();
                            break;
                        case MouseOpState.SelectInventorySkillNodeIcon:
                            ShowNodeInfo(CurrentSelectInventorySkillNode);
                            break;
                        case MouseOpState.DragInventorySkillNodeIcon:
                        case MouseOpState.DragInventoryComponentSetUnit:
                            break;
                        case MouseOpState.SelectInventoryComponentSetUnit:
                            ShowNodeInfo(CurrentSelectComponentSet.SkillNode);
                            break;
                        case MouseOpState.SelectSkillNodeUnit:
                            ShowNodeInfo(CurrentSelectMapSkillNode.SkillNode);
                            break;
                        case MouseOpState.SelectNodeComponent:
                        case MouseOpState.DragSkillNodeUnit:
                        case MouseOpState.DragSkillNodeComponentSet:
                            break;
                        case MouseOpState.SelectSkillNodeSlotUnit:
                            ShowNodeInfo(CurrentSelectSkillNodeSlot.EmptyNode.ParentNode);
                            break;
                        case MouseOpState.SelectBasedOnSkillNode:
                            ShowNodeInfo(BasedOnSkillNode.SkillNode);
                            break;
                    }
                    break;
                case InputMode.Gamepad:
                    // Gamepad: each target maps to the node behind it. Slot targets show their
                    // parent node, and no target opens an empty panel.
                    switch (CurrentGamepadOpTarget)
                    {
                        case GamepadOpTarget.None:
                            ShowEmptyNodeInfo();
                            break;
                        case GamepadOpTarget.SkillNode:
                            ShowNodeInfo(CurrentSelectNodeOnMap_Gamepad.SkillNode);
                            break;
                        case GamepadOpTarget.SkillNodeSlot:
                            ShowNodeInfo(CurrentSelectSlotOnMap_Gamepad.EmptyNode.ParentNode);
                            break;
                        case GamepadOpTarget.SkillNodeReplace:
                            ShowNodeInfo(CurrentSelectNodeReplaceOnMap_Gamepad.SkillNode);
                            break;
                        case GamepadOpTarget.SkillNodeSlotConnect:
                            ShowNodeInfo(CurrentSelectSlotConnectOnMap_Gamepad.EmptyNode.ParentNode);
                            break;
                        case GamepadOpTarget.InventoryNode:
                            ShowNodeInfo(CurrentSelectNodeIconOnInventory_Gamepad.SkillNode);
                            break;
                        case GamepadOpTarget.InventoryComponent:
                            ShowNodeInfo(CurrentSelectComponentOnInventory_Gamepad.SkillNode);
                            break;
                        case GamepadOpTarget.InventoryNodeReplace:
                            ShowNodeInfo(CurrentSelectNodeIconReplaceOnInventory_Gamepad.SkillNode);
                            break;
                        case GamepadOpTarget.InventoryComponentReplace:
                            ShowNodeInfo(CurrentSelectComponentReplaceOnInventory_Gamepad.SkillNode);
                            break;
                        case GamepadOpTarget.BasedOnSkillNode:
                            ShowNodeInfo(BasedOnSkillNode.SkillNode);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Keyboard recycle. Inventory selections recycle the node or component. A selected map
        /// node is recycled alone, while a selected map component is recycled with its children.
        /// Other states do nothing.
        /// </summary>
        private void ClickRecycleBtn()
        {
            if (CurInputMode != InputMode.Keyboard)
                return;

            switch (CurrentMouseOpState)
            {
                case MouseOpState.SelectInventorySkillNodeIcon:
                    RecycleSkillNodeInInventory(CurrentSelectInventorySkillNode);
                    break;
                case MouseOpState.SelectInventoryComponentSetUnit:
                    RecycleSkillNodeInComponentInventory(CurrentSelectComponentSet);
                    break;

                case MouseOpState.SelectSkillNodeUnit:
                    RecycleSkillNodeOnMap(CurrentSelectMapSkillNode, false);
                    break;
                case MouseOpState.SelectNodeComponent:
                    RecycleSkillNodeOnMap(CurrentSelectMapNodeComponent, true);
                    break;

                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Skipped while closed; ShowUI writes the current count on each opening.
        /// </summary>
        private void OnPlayerCellNumUpdated()
        {
            if (!gameObject.activeInHierarchy)
                return;
            CellNumText.text = Player.Cell.ToString();
        }

        /// <summary>
        /// Only warnings for the brain being viewed are shown. Events for other brains are ignored
        /// here.
        /// </summary>
        private void OnBrainUnEffect(BrainNode brain, BrainUnEffectReason reason)
        {
            if (brain == BrainNode)
            {
                BrainWarningObj.SetActive(true);
                ShowBrainUneffectTip(reason);
            }
        }

        private void ShowBrainUneffectTip(BrainUnEffectReason reason)
        {
            // Maps each reason to a localization key; an unlisted reason localizes an empty key.
            string failTip = reason switch
            {
                BrainUnEffectReason.DiffNodeConnecttLimitBrainEffect => "已连接大于未连接提示",
                BrainUnEffectReason.DiffOrganCountLimitBrainEffect => "已连接种类限制提示",
                BrainUnEffectReason.OnlyMaxNodeBrainCanEffect => "节点最多的大脑才生效提示",
                BrainUnEffectReason.HeartCountLimitBrainEffect => "多心脏脑瘫",
                BrainUnEffectReason.BrainNodeCapacityLimit => "节点超上限脑瘫",
                _ => "",
            };
            BrainWaringText.text = failTip.Localize();
        }
        private void OnBrainReEffect(BrainNode brain)
        {
            if (brain == BrainNode)
                BrainWarningObj.SetActive(false);
        }

        /// <summary>
        /// Plays the arrival animation unless the screen is closed or the node animation is already
        /// running.
        /// </summary>
        private void OnNodeInventoryAdd(SkillNode node)
        {
            if (!gameObject.activeInHierarchy || nodeInventoryAni)
                return;
            IntoInventoryAni.SetTrigger("node");
        }
        /// <summary>
        /// Component arrivals also set the persisted new-component badge when the single tab is
        /// showing, so the player notices the other tab.
        /// </summary>
        private void OnComponentInventoryAdd(SkillNode component)
        {
            if (!gameObject.activeInHierarchy || componentInventoryAni)
                return;
            IntoInventoryAni.SetTrigger("component");

            if (CurInventoryType == InventoryType.Single)
            {
                NewComponentTipObj.SetActive(true);
                Player.GetPlayer().NewComponentTip = true;
            }
        }
        /// <summary>
        /// True while the matching animator state runs. Set and cleared by the state callbacks, and
        /// cleared again on close.
        /// </summary>
        private bool nodeInventoryAni = false, componentInventoryAni = false;
        private void OnInventoryAniStateEnter(AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (stateInfo.IsName("node"))
                nodeInventoryAni = true;
            else if (stateInfo.IsName("component"))
                componentInventoryAni = true;
        }
        private void OnInventoryAniStateExit(AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (stateInfo.IsName("node"))
                nodeInventoryAni = false;
            else if (stateInfo.IsName("component"))
                componentInventoryAni = false;
        }
        private void OnRecycleAniStateExit(AnimatorStateInfo stateInfo, int layerIndex)
        {
            RecycleAni.gameObject.SetActive(false);
        }

        private void OnScreenResolutionChanged()
        {
            if (!gameObject.activeInHierarchy)
                return;
            ResetCursorPointEventData();
        }

        private void PlayOpSE()
        {
            SoundManager.Instance.PlaySE("organload");
        }

        /// <summary>
        /// Switching the popup off and on restarts the animator from its entry state, so a second
        /// recycle during a running popup replays it with the new number.
        /// </summary>
        private void ShowRecycleCellNum(int num)
        {
            if (RecycleAni.gameObject.activeSelf)
                RecycleAni.gameObject.SetActive(false);
            RecycleAni.gameObject.SetActive(true);
            RecycleAniNumText.text = num.ToString();
        }

        /// <summary>
        /// Clears the animation flags so a trigger on the next opening is not blocked by a flag
        /// left true, hides the recycle popup, closes, then saves the player and notifies listeners
        /// that the workshop closed.
        /// </summary>
        public override void CloseUI()
        {
            //多次打开界面 将动画重置
            nodeInventoryAni = false;
            // Cleared alongside nodeInventoryAni above.
            componentInventoryAni = false;
            RecycleAni.gameObject.SetActive(false);

            base.CloseUI();
            // Saving happens after the base close, so every edit made while the screen was open is
            // recorded.
            GameSaveManager.Instance.RecordPlayer();
            SingletonObj<EventHub>.I.NotifyOnWorkShopClose();
        }

        /// <summary>
        /// Removes exactly the hub subscriptions added in Awake.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnInputModeChangeTo -= OnInputModeChangeTo;
            SingletonObj<EventHub>.I.OnPlayerCellNumUpdated -= OnPlayerCellNumUpdated;
            SingletonObj<EventHub>.I.OnBrainUnEffect -= OnBrainUnEffect;
            SingletonObj<EventHub>.I.OnBrainReEffect -= OnBrainReEffect;
            SingletonObj<EventHub>.I.OnGetSkillNodeInventory -= OnNodeInventoryAdd;
            SingletonObj<EventHub>.I.OnGetSkillNodeComponentInventory -= OnComponentInventoryAdd;
            SingletonObj<EventHub>.I.OnScreenResolutionChanged -= OnScreenResolutionChanged;
        }

        #endregion

        #region Controller and Keyboard
        /// <summary>
        /// Applies a new input mode while the screen is active. Keyboard leaves the gamepad flow
        /// and selects the centre node with the mouse state machine. Gamepad clears visuals, enters
        /// SelectOnMap and targets the element nearest the view centre.
        /// </summary>
        private void OnInputModeChangeTo(InputMode mode)
        {
            if (!gameObject.activeInHierarchy)
                return;

            CurInputMode = mode;
            if (mode == InputMode.Keyboard)
            {
                SetGamepadOpState(GamepadOpState.Default);
                SetSwitchBrainHotkeyObjs(false);
                TryShowCenterNodeOnKeyboardMode();
            }
            else if (mode == InputMode.Gamepad)
            {
                SetGamepadOpStateDefault();
                SetGamepadOpState(GamepadOpState.SelectOnMap);
                // The node or slot nearest the view centre becomes the first gamepad target, with
                // brain icons ranked last.
                FindCenterNodeOrSlot(out SkillNodeIcon node, out SkillNodeSlotUnit slot);
                if (node != null)
                {
                    CurrentSelectNodeOnMap_Gamepad = node;
                    SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNode);
                }
                else if (slot != null)
                {
                    CurrentSelectSlotOnMap_Gamepad = slot;
                    SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeSlot);
                }
            }
        }

        /// <summary>
        /// A tilt beyond ±0.5 scrolls the detail panel. Pushing up to y 0.7 sets scrollDown false,
        /// so Update scrolls by -1 each frame. Inside the dead band both directions are released.
        /// </summary>
        private void OnRightStickMovePersistent(Vector2 v2)
        {
            if (v2.y > .5f)
                OnScrollUp(true);
            else if (v2.y < -.5f)
                OnScrollDown(true);
            else
            {
                OnScrollUp(false);
                OnScrollDown(false);
            }
        }

        /// <summary>
        /// Releasing only clears a down request, so releasing one direction cannot cancel the
        /// other.
        /// </summary>
        private void OnScrollDown(bool b)
        {
            if (b)
                scrollDown = true;
            else
            {
                if (scrollDown is true)
                    scrollDown = null;
            }
        }

        /// <summary>
        /// Mirror of OnScrollDown: a release clears only an up request.
        /// </summary>
        private void OnScrollUp(bool b)
        {
            if (b)
                scrollDown = false;
            else
            {
                if (scrollDown is false)
                    scrollDown = null;
            }
        }

        /// <summary>
        /// The continuous stick vector pans the map only while focus is on the map. A zero vector
        /// stops the pan through MoveSkillNodeMap.
        /// </summary>
        private void OnDirectionMoveOnMap(Vector2 v2)
        {
            switch (CurrentGamepadOpState)
            {
                case GamepadOpState.Default:
                    break;
                case GamepadOpState.SelectOnMap:
                case GamepadOpState.SelectReplaceOrConnectOnMap:
                    MoveSkillNodeMap(v2);
                    break;
                case GamepadOpState.SelectOnInventory:
                case GamepadOpState.SelectReplaceOrConnectOnInventory:
                case GamepadOpState.SelectBasedOnSkillNode:
                    break;
            }
        }

        /// <summary>
        /// Turns discrete direction events into unit vectors for the vector handler.
        /// </summary>
        private void OnDirectionMoveInInventory(InputDirection dir)
        {
            switch (dir)
            {
                case InputDirection.Up:
                    OnDirectionMoveInInventory(Vector2.up);
                    break;
                case InputDirection.Down:
                    OnDirectionMoveInInventory(Vector2.down);
                    break;
                case InputDirection.Left:
                    OnDirectionMoveInInventory(Vector2.left);
                    break;
                case InputDirection.Right:
                    OnDirectionMoveInInventory(Vector2.right);
                    break;
            }
        }

        /// <summary>
        /// Steps the inventory selection by one cell. Vectors under 0.8 in length are ignored, so
        /// (0.6, 0.5), with squared length 0.61, does nothing. After a move the same target is
        /// re-applied so highlights and tips follow the new item.
        /// </summary>
        private void OnDirectionMoveInInventory(Vector2 v2)
        {
            if (v2.sqrMagnitude < 0.8f * 0.8f)
                return;

            switch (CurrentGamepadOpState)
            {
                case GamepadOpState.Default:
                case GamepadOpState.SelectOnMap:
                case GamepadOpState.SelectReplaceOrConnectOnMap:
                case GamepadOpState.SelectBasedOnSkillNode:
                    break;
                case GamepadOpState.SelectOnInventory:
                    if (CurrentGamepadOpTarget == GamepadOpTarget.InventoryNode)
                    {
                        // A null neighbour means the edge was reached, and the selection stays
                        // put.
                        SkillNodeIcon offsetIcon = GetOffsetInventoryIcon(CurrentSelectNodeIconOnInventory_Gamepad, v2);
                        if (offsetIcon == null)
                            break;
                        CurrentSelectNodeIconOnInventory_Gamepad = offsetIcon;
                        SetCurrentGamepadOpTarget(CurrentGamepadOpTarget);
                    }
                    else if (CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponent)
                    {
                        NodeComponentUnit offsetComponentUnit = GetOffsetNodeComponentUnit(CurrentSelectComponentOnInventory_Gamepad, v2);
                        if (offsetComponentUnit == null)
                            break;
                        CurrentSelectComponentOnInventory_Gamepad = offsetComponentUnit;
                        SetCurrentGamepadOpTarget(CurrentGamepadOpTarget);
                    }
                    break;
                case GamepadOpState.SelectReplaceOrConnectOnInventory:
                    if (CurrentGamepadOpTarget == GamepadOpTarget.InventoryNodeReplace)
                    {
                        SkillNodeIcon offsetIcon = GetOffsetInventoryIcon(CurrentSelectNodeIconReplaceOnInventory_Gamepad, v2);
                        if (offsetIcon != null)
                        {
                            CurrentSelectNodeIconReplaceOnInventory_Gamepad = offsetIcon;
                            SetCurrentGamepadOpTarget(CurrentGamepadOpTarget);
                        }
                    }
                    else if (CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponentReplace)
                    {
                        NodeComponentUnit offsetComponentUnit = GetOffsetNodeComponentUnit(CurrentSelectComponentReplaceOnInventory_Gamepad, v2);
                        if (offsetComponentUnit != null)
                        {
                            CurrentSelectComponentReplaceOnInventory_Gamepad = offsetComponentUnit;
                            SetCurrentGamepadOpTarget(CurrentGamepadOpTarget);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Finds the icon one step away in the 3-column inventory grid. Horizontal moves step by 1
        /// and wrap across rows; vertical moves step by 3. With 7 items, down from index 4 or 5
        /// lands on 6, the last item on the last row, while down from 6 and up from 1 return null.
        /// </summary>
        private SkillNodeIcon GetOffsetInventoryIcon(SkillNodeIcon icon, Vector2 v2)
        {
            int curIconIdx = SkillNodeInventoryScroll.Datas.IndexOf(icon.SkillNode);
            int total = SkillNodeInventoryScroll.Datas.Count;
            if (Mathf.Abs(v2.x) > Mathf.Abs(v2.y))
            {
                if (v2.x > 0) curIconIdx++;
                else curIconIdx--;
            }
            else
            {
                if (v2.y > 0) curIconIdx -= SkillNodeIconXCount;
                else curIconIdx += SkillNodeIconXCount;
            }
            // Overshooting past the end but staying within the last row clamps to the final item.
            // Index 8 with 7 items is in row 2, like index 6, so it becomes 6.
            if (curIconIdx >= total && curIconIdx / SkillNodeIconXCount == (total - 1) / SkillNodeIconXCount)
                curIconIdx = total - 1;

            if (curIconIdx < 0 || curIconIdx >= total)
                return null;
            return SkillNodeInventoryScroll.GetIconAtIndex(curIconIdx);
        }

        /// <summary>
        /// Components form one column, so only vertical input moves the selection, and ties go
        /// vertical. Horizontal input returns the same unit.
        /// </summary>
        private NodeComponentUnit GetOffsetNodeComponentUnit(NodeComponentUnit component, Vector2 v2)
        {
            int curIdx = InventoryComponentUnits.IndexOf(component);
            if (Mathf.Abs(v2.x) <= Mathf.Abs(v2.y))
            {
                if (v2.y > 0) curIdx--;
                else curIdx++;
            }

            if (curIdx < 0 || curIdx >= InventoryComponentUnits.Count)
                return null;
            return InventoryComponentUnits[curIdx];
        }

        /// <summary>
        /// Starts or stops gamepad panning from the stick vector. Actual motion happens per frame
        /// in Update.
        /// </summary>
        private void MoveSkillNodeMap(Vector2 v2)
        {
            if (v2 != Vector2.zero)
                SetGamepadMoveMap(v2);
            else
                StopGamepadMoveMap();
        }

        private void SetGamepadMoveMap(Vector2 v2)
        {
            movingMapByGamepad = true;
            // Stored inverted: pushing the stick right moves the content left, so the view travels
            // right.
            moveDirection = -v2;
            CursorObj.SetActive(true);
        }

        private void StopGamepadMoveMap()
        {
            movingMapByGamepad = false;
            CursorObj.SetActive(false);
        }

        private void ResetCursorPointEventData()
        {
            // Converts the cursor's world position with the main camera, so the cached pointer
            // data hits whatever lies under the visible cursor.
            Vector2 pos = Camera.main.WorldToScreenPoint(CursorObj.transform.position);
            CursorPointEventData = new(EventSystem.current) { position = pos };
        }

        /// <summary>
        /// Pans by speed times frame time, then raycasts at the fixed cursor point. The first node
        /// or slot found becomes the gamepad target for the current state, unless the latch shows
        /// the cursor was already over something.
        /// </summary>
        private void MoveSkillNodeMapByDirection(Vector2 v2)
        {
            Vector2 anchoredPos = WorkshopAreaTrans.anchoredPosition;
            SetMapAnchoredPosition(anchoredPos + gamepadMoveSpeed * Time.deltaTime * v2);

            bool overlapNode = false;
            List<RaycastResult> results = new();
            if (CursorPointEventData == null)
                ResetCursorPointEventData();
            EventSystem.current.RaycastAll(CursorPointEventData, results);
            foreach (RaycastResult result in results)
            {
                SkillNodeIcon icon = result.gameObject.GetComponentInParent<SkillNodeIcon>();
                if (icon != null)
                {
                    // A brain under the cursor stops the scan without selecting it and without
                    // counting as an overlap, so the latch is released.
                    if (icon.SkillNode is BrainNode)
                        break;
                    overlapNode = true;
                    // While the cursor keeps overlapping some node or slot, the target is not
                    // re-chosen, so it changes only after the cursor crosses a gap.
                    if (continueInSelecting)
                        break;
                    continueInSelecting = true;
                    if (CurrentGamepadOpState == GamepadOpState.SelectOnMap)
                    {
                        CurrentSelectNodeOnMap_Gamepad = icon;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNode);
                    }
                    else if (CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnMap)
                    {
                        CurrentSelectNodeReplaceOnMap_Gamepad = icon;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeReplace);
                    }
                    break;
                }

                SkillNodeSlotUnit slotUnit = result.gameObject.GetComponentInParent<SkillNodeSlotUnit>();
                if (slotUnit != null)
                {
                    overlapNode = true;
                    if (continueInSelecting)
                        break;
                    continueInSelecting = true;
                    if (CurrentGamepadOpState == GamepadOpState.SelectOnMap)
                    {
                        CurrentSelectSlotOnMap_Gamepad = slotUnit;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeSlot);
                    }
                    else if (CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnMap)
                    {
                        CurrentSelectSlotConnectOnMap_Gamepad = slotUnit;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeSlotConnect);
                    }
                    break;
                }
            }
            // A frame with nothing under the cursor re-arms selection for the next node or slot
            // reached.
            if (!overlapNode)
                continueInSelecting = false;
        }

        /// <summary>
        /// Y short press. On a map node it disconnects the node with includeInside true. On an
        /// inventory component it splits it. Re-applying the state afterwards picks a fresh target
        /// from the redrawn view.
        /// </summary>
        private void OnSkillWorkShopY()
        {
            if (CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode)
            { //断离单元
                DisconnectSkillNode(CurrentSelectNodeOnMap_Gamepad, true);
                SetGamepadOpState(CurrentGamepadOpState);
            }
            else if (CurrentGamepadOpState == GamepadOpState.SelectOnInventory && CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponent)
            {
                SplitNodeComponent(CurrentSelectComponentOnInventory_Gamepad);
                SetGamepadOpState(CurrentGamepadOpState);
            }
        }

        /// <summary>
        /// Releasing Y cancels the long-press fill animation.
        /// </summary>
        private void OnHotkeySkillWorkShopY(bool b)
        {
            if (!b)
                WorkshopOpTipPanel.ClearFillAni(WorkshopOpTip.OpDefine.GP_IntoInventory);
        }

        /// <summary>
        /// Releasing X cancels the fill and restores the single-node recycle preview that the
        /// long-press start replaced with the with-children figure.
        /// </summary>
        private void OnHotkeySkillWorkShopX(bool b)
        {
            if (!b)
            {
                WorkshopOpTipPanel.ClearFillAni(WorkshopOpTip.OpDefine.GP_Recycle);
                if (CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode)
                {
                    //第二次显示粘黏模式回收单元
                    int num = SkillNodeEx.RecycleCellNum(CurrentSelectNodeOnMap_Gamepad.SkillNode, Player, false);
                    WorkshopOpTipPanel.SetRecycleNum(num);
                }
            }
        }

        /// <summary>
        /// When Y starts a long press on a map node, the tip's fill animation runs for
        /// longPressTime.
        /// </summary>
        private void OnChangeToLongPressSkillWorkShopY()
        {
            if (CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode)
            { //感叹号动画
                WorkshopOpTipPanel.StartFillAni(WorkshopOpTip.OpDefine.GP_IntoInventory, longPressTime);
            }
        }

        /// <summary>
        /// Completed Y hold on a map node disconnects it with includeInside false, then returns to
        /// map selection.
        /// </summary>
        private void OnLongPressSkillWorkShopY()
        {
            if (CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode)
            { //断离单元
                DisconnectSkillNode(CurrentSelectNodeOnMap_Gamepad, false);
                SetGamepadOpState(GamepadOpState.SelectOnMap);
            }
        }

        /// <summary>
        /// X short press recycles the targeted map node alone, or the selected inventory node or
        /// component, then re-applies the state to pick a new target.
        /// </summary>
        private void OnSkillWorkShopX()
        {
            if (CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode)
            { //回收器官
                RecycleSkillNodeOnMap(CurrentSelectNodeOnMap_Gamepad, false);
                SetGamepadOpState(CurrentGamepadOpState);
            }
            else if (CurrentGamepadOpState == GamepadOpState.SelectOnInventory)
            {
                if (CurrentGamepadOpTarget == GamepadOpTarget.InventoryNode)
                {
                    RecycleSkillNodeInInventory(CurrentSelectNodeOnInventory_Gamepad);
                }
                else if (CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponent)
                {
                    RecycleSkillNodeInComponentInventory(CurrentSelectComponentOnInventory_Gamepad);
                }
                SetGamepadOpState(CurrentGamepadOpState);
            }
        }

        /// <summary>
        /// When X starts a long press on a map node, the fill animation starts and the preview
        /// switches to the yield including children.
        /// </summary>
        private void OnChangeToLongPressSkillWorkShopX()
        {
            if (CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode)
            {
                WorkshopOpTipPanel.StartFillAni(WorkshopOpTip.OpDefine.GP_Recycle, longPressTime);
                int num = SkillNodeEx.RecycleCellNum(CurrentSelectNodeOnMap_Gamepad.SkillNode, Player, true);
                WorkshopOpTipPanel.SetRecycleNum(num);
            }
        }

        /// <summary>
        /// Completed X hold recycles the map node with its children, then returns to map selection.
        /// </summary>
        private void OnLongPressSkillWorkShopX()
        {
            if (CurrentGamepadOpState == GamepadOpState.SelectOnMap && CurrentGamepadOpTarget == GamepadOpTarget.SkillNode)
            { //回收器官
                RecycleSkillNodeOnMap(CurrentSelectNodeOnMap_Gamepad, true);
                SetGamepadOpState(GamepadOpState.SelectOnMap);
            }
        }

        /// <summary>
        /// Confirm. With no target it does nothing. From a picking state it remembers the target
        /// and moves to choose a destination on the other side. From a choosing state it runs the
        /// connect or replace matching the remembered source and current destination.
        /// </summary>
        private void OnSkillWorkShopA()
        {
            if (CurrentGamepadOpTarget == GamepadOpTarget.None)
                return;
            switch (CurrentGamepadOpState)
            {
                case GamepadOpState.SelectOnMap: //当前选中器官 寻找替代目标
                    // From SelectOnMap the previous state becomes SelectOnMap, which a later
                    // success or B returns to.
                    LastGamepadOpTarget = CurrentGamepadOpTarget;
                    SetGamepadOpState(GamepadOpState.SelectReplaceOrConnectOnInventory);
                    break;
                case GamepadOpState.SelectReplaceOrConnectOnMap: //当前选中器官节点 将寻找的仓库目标替换或连接到该节点上
                    bool result = false;
                    // The remembered inventory source selects the call. Node sources pass the
                    // cached SkillNode and component sources pass the unit.
                    if (CurrentGamepadOpTarget == GamepadOpTarget.SkillNodeSlotConnect)
                    {
                        if (LastGamepadOpTarget == GamepadOpTarget.InventoryNode)
                            result = ConnectFromInventory(CurrentSelectNodeOnInventory_Gamepad, CurrentSelectSlotConnectOnMap_Gamepad);
                        else if (LastGamepadOpTarget == GamepadOpTarget.InventoryComponent)
                            result = ConnectFromComponentInventory(CurrentSelectComponentOnInventory_Gamepad, CurrentSelectSlotConnectOnMap_Gamepad);
                    }
                    else if (CurrentGamepadOpTarget == GamepadOpTarget.SkillNodeReplace)
                    {
                        if (LastGamepadOpTarget == GamepadOpTarget.InventoryNode)
                            result = ReplaceSkillNodeFromInventoryNodeUnit(CurrentSelectNodeOnInventory_Gamepad, CurrentSelectNodeReplaceOnMap_Gamepad);
                        else if (LastGamepadOpTarget == GamepadOpTarget.InventoryComponent)
                            result = ReplaceSkillNodeFromInventoryComponentSet(CurrentSelectComponentOnInventory_Gamepad, CurrentSelectNodeReplaceOnMap_Gamepad);
                    }

                    // Only success steps back. A failure keeps the choosing state so another
                    // destination can be tried.
                    if (result) //成功
                        SetGamepadOpState(LastGamepadOpState);
                    break;
                case GamepadOpState.SelectOnInventory: //当前选中仓库内器官 寻找可替代目标
                    LastGamepadOpTarget = CurrentGamepadOpTarget;
                    SetGamepadOpState(GamepadOpState.SelectReplaceOrConnectOnMap);
                    break;
                // Map element picked first, inventory item chosen now. Map node targets are
                // replaced, and slots are connected.
                case GamepadOpState.SelectReplaceOrConnectOnInventory: //当前选中器官节点 将寻找的转换模块目标替换或连接到该节点上
                    bool result2 = false;
                    if (CurrentGamepadOpTarget == GamepadOpTarget.InventoryNodeReplace)
                    {
                        if (LastGamepadOpTarget == GamepadOpTarget.SkillNode)
                            result2 = ReplaceSkillNodeFromInventoryNodeUnit(CurrentSelectNodeReplaceOnInventory_Gamepad, CurrentSelectNodeOnMap_Gamepad);
                        else if (LastGamepadOpTarget == GamepadOpTarget.SkillNodeSlot)
                            result2 = ConnectFromInventory(CurrentSelectNodeReplaceOnInventory_Gamepad, CurrentSelectSlotOnMap_Gamepad);
                    }
                    else if (CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponentReplace)
                    {
                        if (LastGamepadOpTarget == GamepadOpTarget.SkillNode)
                            result2 = ReplaceSkillNodeFromInventoryComponentSet(CurrentSelectComponentReplaceOnInventory_Gamepad, CurrentSelectNodeOnMap_Gamepad);
                        else if (LastGamepadOpTarget == GamepadOpTarget.SkillNodeSlot)
                            result2 = ConnectFromComponentInventory(CurrentSelectComponentReplaceOnInventory_Gamepad, CurrentSelectSlotOnMap_Gamepad);
                    }

                    if (result2)
                        SetGamepadOpState(LastGamepadOpState);
                    break;
            }
        }

        /// <summary>
        /// Back. From a choosing state it returns to the picking state and re-targets the item that
        /// was picked, rather than the default pick SetGamepadOpState would make. From the
        /// inventory or based-on panel it returns to the map. Otherwise the screen closes.
        /// </summary>
        private void OnSkillWorkShopB()
        {
            switch (CurrentGamepadOpState)
            {
                case GamepadOpState.SelectReplaceOrConnectOnMap: //返回寻找仓库模块目标前的状态
                    if (LastGamepadOpTarget == GamepadOpTarget.InventoryNode)
                    {
                        // Saved before the state switch, because SelectOnInventory re-targets the
                        // first inventory item.
                        SkillNodeIcon icon = CurrentSelectNodeIconOnInventory_Gamepad;
                        SetGamepadOpState(LastGamepadOpState);
                        CurrentSelectNodeIconOnInventory_Gamepad = icon;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.InventoryNode);
                    }
                    else if (LastGamepadOpTarget == GamepadOpTarget.InventoryComponent)
                    {
                        NodeComponentUnit component = CurrentSelectComponentOnInventory_Gamepad;
                        SetGamepadOpState(LastGamepadOpState);
                        CurrentSelectComponentOnInventory_Gamepad = component;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.InventoryComponent);
                    }
                    break;
                case GamepadOpState.SelectReplaceOrConnectOnInventory: //返回寻找可替代目标前的状态
                    if (LastGamepadOpTarget == GamepadOpTarget.SkillNode)
                    {
                        // The map position is captured before the state switch and written back
                        // after it, and the picked icon or slot is reassigned. The return lands on
                        // that element rather than on the one nearest the view centre that
                        // SelectOnMap chooses.
                        Vector3 mapPostion = WorkshopAreaTrans.localPosition;
                        SkillNodeIcon iconNode = CurrentSelectNodeOnMap_Gamepad;
                        SetGamepadOpState(LastGamepadOpState);
                        CurrentSelectNodeOnMap_Gamepad = iconNode;
                        WorkshopAreaTrans.localPosition = mapPostion;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNode);
                    }
                    else if (LastGamepadOpTarget == GamepadOpTarget.SkillNodeSlot)
                    {
                        Vector3 mapPostion = WorkshopAreaTrans.localPosition;
                        SkillNodeSlotUnit slotUnit = CurrentSelectSlotOnMap_Gamepad;
                        SetGamepadOpState(LastGamepadOpState);
                        CurrentSelectSlotOnMap_Gamepad = slotUnit;
                        WorkshopAreaTrans.localPosition = mapPostion;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeSlot);
                    }
                    break;
                case GamepadOpState.SelectOnInventory:
                case GamepadOpState.SelectBasedOnSkillNode:
                    SetGamepadOpState(GamepadOpState.SelectOnMap);
                    break;
                case GamepadOpState.Default:
                default:
                    CloseUI();
                    break;
            }
        }

        /// <summary>
        /// LB shows the single-node tab. From the map or based-on panel it enters inventory
        /// picking. Inside the inventory it only switches when the component tab is showing,
        /// re-applying the state so the first node is targeted.
        /// </summary>
        private void OnSkillWorkShopLB()
        {
            switch (currentGamepadOpState)
            {
                case GamepadOpState.SelectOnMap:
                    CurInventoryType = InventoryType.Single;
                    ShowCurrentInventory();
                    SetGamepadOpState(GamepadOpState.SelectOnInventory);
                    break;
                case GamepadOpState.SelectOnInventory:
                case GamepadOpState.SelectReplaceOrConnectOnInventory:
                    if (CurInventoryType is not InventoryType.Component)
                        break;
                    CurInventoryType = InventoryType.Single;
                    ShowCurrentInventory();
                    SetGamepadOpState(currentGamepadOpState);
                    break;
                case GamepadOpState.SelectBasedOnSkillNode:
                    CurInventoryType = InventoryType.Single;
                    ShowCurrentInventory();
                    SetGamepadOpState(GamepadOpState.SelectOnInventory);
                    break;
            }
        }

        /// <summary>
        /// RB mirrors LB for the component tab.
        /// </summary>
        private void OnSkillWorkShopRB()
        {
            switch (CurrentGamepadOpState)
            {
                case GamepadOpState.SelectOnMap:
                    CurInventoryType = InventoryType.Component;
                    ShowCurrentInventory();
                    SetGamepadOpState(GamepadOpState.SelectOnInventory);
                    break;
                case GamepadOpState.SelectOnInventory:
                case GamepadOpState.SelectReplaceOrConnectOnInventory:
                    if (CurInventoryType is not InventoryType.Single)
                        break;
                    CurInventoryType = InventoryType.Component;
                    ShowCurrentInventory();
                    SetGamepadOpState(currentGamepadOpState);
                    break;
                case GamepadOpState.SelectBasedOnSkillNode:
                    CurInventoryType = InventoryType.Component;
                    ShowCurrentInventory();
                    SetGamepadOpState(GamepadOpState.SelectOnInventory);
                    break;
            }
        }

        /// <summary>
        /// LS focuses the based-on node, but only when that panel is shown.
        /// </summary>
        private void OnSkillWorkShopLS()
        {
            switch (CurrentGamepadOpState)
            {
                case GamepadOpState.SelectOnMap:
                    if (BasedOnSkillNodeObj.activeSelf)
                        SetGamepadOpState(GamepadOpState.SelectBasedOnSkillNode);
                    break;
                case GamepadOpState.SelectOnInventory:
                    if (BasedOnSkillNodeObj.activeSelf)
                        SetGamepadOpState(GamepadOpState.SelectBasedOnSkillNode);
                    break;
            }
        }

        /// <summary>
        /// LT selects the previous brain and wraps. With 3 brains, (0 + 3 - 1) % 3 gives 2; adding
        /// the count keeps the operand non-negative. The map resets to the origin and the current
        /// state is re-applied.
        /// </summary>
        private void OnSkillWorkShopLT()
        {
            if (CurrentGamepadOpState == GamepadOpState.SelectOnMap || CurrentGamepadOpState == GamepadOpState.SelectOnInventory || currentGamepadOpState == GamepadOpState.SelectBasedOnSkillNode)
            {
                int total = Player.Brains.Count;
                SkillIndex = (SkillIndex + total - 1) % total;

                ShowBrain(true);
                ShowSkillWorkshop();
                SetGamepadOpState(CurrentGamepadOpState);
            }
        }

        /// <summary>
        /// RT selects the next brain and wraps: with 3 brains, (2 + 3 + 1) % 3 gives 0.
        /// </summary>
        private void OnSkillWorkShopRT()
        {
            if (CurrentGamepadOpState == GamepadOpState.SelectOnMap || CurrentGamepadOpState == GamepadOpState.SelectOnInventory || currentGamepadOpState == GamepadOpState.SelectBasedOnSkillNode)
            {
                int total = Player.Brains.Count;
                SkillIndex = (SkillIndex + total + 1) % total;

                ShowBrain(true);
                ShowSkillWorkshop();
                SetGamepadOpState(CurrentGamepadOpState);
            }
        }

        /// <summary>
        /// Opens the component detail screen for the focused component, in picking or choosing.
        /// </summary>
        private void OnSkillWorkShopComponent()
        {
            if (CurrentGamepadOpState == GamepadOpState.SelectOnInventory && CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponent)
            {
                UINodeComponentDetail ui = UIManager.Instance.ShowUIContent<UINodeComponentDetail>("UINodeComponentDetail", UILayerType.General, null);
                ui.ShowUI(CurrentSelectComponentOnInventory_Gamepad.SkillNode);
            }
            else if (CurrentGamepadOpState == GamepadOpState.SelectReplaceOrConnectOnInventory && CurrentGamepadOpTarget == GamepadOpTarget.InventoryComponentReplace)
            {
                UINodeComponentDetail ui = UIManager.Instance.ShowUIContent<UINodeComponentDetail>("UINodeComponentDetail", UILayerType.General, null);
                ui.ShowUI(CurrentSelectComponentReplaceOnInventory_Gamepad.SkillNode);
            }
        }

        /// <summary>
        /// Sets the gamepad target and rebuilds everything that depends on it: sorting,
        /// compatibility tints, marks, detail panel and tip flags. Callers also use it with an
        /// unchanged target to refresh after the selection moves.
        /// </summary>
        private void SetCurrentGamepadOpTarget(GamepadOpTarget target)
        {
            CurrentGamepadOpTarget = target;
            WorkshopOpTip.OpDefine ops = 0;

            switch (target)
            {
                // With no target, the tips depend only on the state. The picking states also offer
                // area and brain switching.
                case GamepadOpTarget.None:
                    switch (CurrentGamepadOpState)
                    {
                        case GamepadOpState.Default:
                            ops |= WorkshopOpTip.OpDefine.GP_Return;
                            if (SkillNodeInfoUnit.gameObject.activeSelf)
                                ops |= WorkshopOpTip.OpDefine.GP_HideDetail;
                            WorkshopOpTipPanel.Show(ops);
                            break;
                        case GamepadOpState.SelectOnMap:
                        case GamepadOpState.SelectOnInventory:
                            ops |= WorkshopOpTip.OpDefine.GP_Return;
                            ops |= WorkshopOpTip.OpDefine.GP_AreaSwitch;
                            ops |= WorkshopOpTip.OpDefine.GP_SwitchBrain;
                            if (SkillNodeInfoUnit.gameObject.activeSelf)
                                ops |= WorkshopOpTip.OpDefine.GP_HideDetail;
                            WorkshopOpTipPanel.Show(ops);
                            break;
                        case GamepadOpState.SelectReplaceOrConnectOnMap:
                        case GamepadOpState.SelectReplaceOrConnectOnInventory:
                            ops |= WorkshopOpTip.OpDefine.GP_Return;
                            if (SkillNodeInfoUnit.gameObject.activeSelf)
                                ops |= WorkshopOpTip.OpDefine.GP_HideDetail;
                            ops |= WorkshopOpTip.OpDefine.GP_ReplaceTip;
                            WorkshopOpTipPanel.Show(ops);
                            break;
                        case GamepadOpState.SelectBasedOnSkillNode:
                            ops |= WorkshopOpTip.OpDefine.GP_Return;
                            WorkshopOpTipPanel.Show(ops);
                            break;
                    }
                    break;
                // Picking a map node sorts both inventories by fit and tints them, marks the node,
                // clears slot marks, and previews the single-node recycle yield.
                case GamepadOpTarget.SkillNode:
                    SkillNode mapNode = CurrentSelectNodeOnMap_Gamepad.SkillNode;
                    SortContentByCurrentNode(mapNode);
                    ShowSkillNodeIconCompatible(mapNode);
                    ShowSkillNodeComponentCompatible(mapNode);
                    ShowMapSkillNodeSelect(CurrentSelectNodeOnMap_Gamepad, NodeSelState.Selected);
                    ShowMapSkillNodeSlotSelect(s => NodeSelState.Default);
                    ShowNodeInfoIfActive(mapNode);
                    SetSwitchBrainHotkeyObjs(true);

                    ops |= WorkshopOpTip.OpDefine.GP_Return;
                    ops |= WorkshopOpTip.OpDefine.GP_IntoInventory;
                    ops |= WorkshopOpTip.OpDefine.GP_Replace;
                    ops |= WorkshopOpTip.OpDefine.GP_Recycle;
                    ops |= WorkshopOpTip.OpDefine.GP_LongpressTip;
                    ops |= WorkshopOpTip.OpDefine.GP_AreaSwitch;
                    ops |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail;
                    WorkshopOpTipPanel.Show(ops);
                    WorkshopOpTipPanel.SetRecycleNum(SkillNodeEx.RecycleCellNum(mapNode, Player, false));
                    break;
                // Picking a slot sorts and tints the inventories by connectability. The detail
                // panel shows the slot's parent.
                case GamepadOpTarget.SkillNodeSlot:
                    ShowMapSkillNodeSlotSelect(CurrentSelectSlotOnMap_Gamepad, NodeSelState.Selected);
                    ShowMapSkillNodeSelect(n => NodeSelState.Default);
                    ShowNodeInfoIfActive(CurrentSelectSlotOnMap_Gamepad.EmptyNode.ParentNode);
                    SortContentByCurrentSlot(CurrentSelectSlotOnMap_Gamepad.EmptyNode);
                    ShowInventorySkillNodeCanConnectToSlot(CurrentSelectSlotOnMap_Gamepad.EmptyNode);
                    SetSwitchBrainHotkeyObjs(true);

                    ops |= WorkshopOpTip.OpDefine.GP_Return;
                    ops |= WorkshopOpTip.OpDefine.GP_Connect;
                    ops |= WorkshopOpTip.OpDefine.GP_AreaSwitch;
                    ops |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail;
                    WorkshopOpTipPanel.Show(ops);
                    break;
                // Choosing a map node as destination uses the ReplaceSelected mark. The inventory
                // tints from the picking step are left as they were.
                case GamepadOpTarget.SkillNodeReplace:
                    ShowMapSkillNodeSelect(CurrentSelectNodeReplaceOnMap_Gamepad, NodeSelState.ReplaceSelected);
                    ShowNodeInfoIfActive(CurrentSelectNodeReplaceOnMap_Gamepad.SkillNode);
                    ShowMapSkillNodeSlotSelect(s => NodeSelState.Default);
                    SetSwitchBrainHotkeyObjs(false);

                    ops |= WorkshopOpTip.OpDefine.GP_Replace;
                    ops |= WorkshopOpTip.OpDefine.GP_Return;
                    ops |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail;
                    ops |= WorkshopOpTip.OpDefine.GP_ReplaceTip;
                    WorkshopOpTipPanel.Show(ops);
                    break;
                case GamepadOpTarget.SkillNodeSlotConnect:
                    ShowMapSkillNodeSlotSelect(CurrentSelectSlotConnectOnMap_Gamepad, NodeSelState.ReplaceSelected);
                    ShowNodeInfoIfActive(CurrentSelectSlotConnectOnMap_Gamepad.EmptyNode.ParentNode);
                    ShowMapSkillNodeSelect(n => NodeSelState.Default);
                    SetSwitchBrainHotkeyObjs(false);

                    ops |= WorkshopOpTip.OpDefine.GP_Connect;
                    ops |= WorkshopOpTip.OpDefine.GP_Return;
                    ops |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail;
                    ops |= WorkshopOpTip.OpDefine.GP_ReplaceTip;
                    WorkshopOpTipPanel.Show(ops);
                    break;
                // Picking an inventory node uses the cached SkillNode for the mark and lights its
                // map fits. Any running map pan is stopped, since focus left the map.
                case GamepadOpTarget.InventoryNode:
                    SkillNode inventoryNode = CurrentSelectNodeIconOnInventory_Gamepad.SkillNode;
                    ShowInventoryIconSelect(CurrentSelectNodeOnInventory_Gamepad, NodeSelState.Selected);
                    ShowNodeInfoIfActive(inventoryNode);
                    ShowMapSkillNodeReplaceableByNode(inventoryNode);
                    ShowAvailableSlotToInventory(inventoryNode);
                    StopGamepadMoveMap();
                    SetSwitchBrainHotkeyObjs(true);

                    ops |= WorkshopOpTip.OpDefine.GP_Return;
                    ops |= WorkshopOpTip.OpDefine.GP_AreaSwitch;
                    ops |= WorkshopOpTip.OpDefine.GP_Connect;
                    ops |= WorkshopOpTip.OpDefine.GP_Recycle;
                    ops |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail;
                    WorkshopOpTipPanel.Show(ops);
                    WorkshopOpTipPanel.SetRecycleNum(SkillNodeEx.RecycleCellNum(inventoryNode, Player, false));
                    break;
                // Components offer split and component detail instead of the detail toggle, and
                // their recycle preview includes children.
                case GamepadOpTarget.InventoryComponent:
                    SkillNode inventoryComponent = CurrentSelectComponentOnInventory_Gamepad.SkillNode;
                    ShowInventoryComponentSelect(CurrentSelectComponentOnInventory_Gamepad, NodeSelState.Selected);
                    ShowNodeInfoIfActive(inventoryComponent);
                    ShowMapSkillNodeReplaceableByComponent(inventoryComponent);
                    ShowAvailableSlotToInventory(inventoryComponent);
                    StopGamepadMoveMap();
                    SetSwitchBrainHotkeyObjs(true);

                    ops |= WorkshopOpTip.OpDefine.GP_Return;
                    ops |= WorkshopOpTip.OpDefine.GP_AreaSwitch;
                    ops |= WorkshopOpTip.OpDefine.GP_Connect;
                    ops |= WorkshopOpTip.OpDefine.GP_Splite;
                    ops |= WorkshopOpTip.OpDefine.GP_Recycle;
                    ops |= WorkshopOpTip.OpDefine.GP_ShowComponentDetail;
                    WorkshopOpTipPanel.Show(ops);
                    WorkshopOpTipPanel.SetRecycleNum(SkillNodeEx.RecycleCellNum(inventoryComponent, Player, true));
                    break;
                // Choosing an inventory item as source. The confirm hint reads replace or connect,
                // depending on whether a map node or a slot was picked first.
                case GamepadOpTarget.InventoryNodeReplace:
                    ShowInventoryIconSelect(CurrentSelectNodeReplaceOnInventory_Gamepad, NodeSelState.ReplaceSelected);
                    StopGamepadMoveMap();
                    SetSwitchBrainHotkeyObjs(false);

                    ops |= WorkshopOpTip.OpDefine.GP_AreaSwitch;
                    ops |= WorkshopOpTip.OpDefine.GP_Return;
                    ops |= WorkshopOpTip.OpDefine.GP_ReplaceTip;
                    if (LastGamepadOpTarget == GamepadOpTarget.SkillNode)
                        ops |= WorkshopOpTip.OpDefine.GP_Replace;
                    else if (LastGamepadOpTarget == GamepadOpTarget.SkillNodeSlot)
                        ops |= WorkshopOpTip.OpDefine.GP_Connect;
                    ops |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail;
                    WorkshopOpTipPanel.Show(ops);
                    break;
                case GamepadOpTarget.InventoryComponentReplace:
                    ShowInventoryComponentSelect(CurrentSelectComponentReplaceOnInventory_Gamepad, NodeSelState.ReplaceSelected);
                    StopGamepadMoveMap();
                    SetSwitchBrainHotkeyObjs(false);

                    ops |= WorkshopOpTip.OpDefine.GP_AreaSwitch;
                    ops |= WorkshopOpTip.OpDefine.GP_Return;
                    ops |= WorkshopOpTip.OpDefine.GP_ShowComponentDetail;
                    ops |= WorkshopOpTip.OpDefine.GP_ReplaceTip;
                    if (LastGamepadOpTarget == GamepadOpTarget.SkillNode)
                        ops |= WorkshopOpTip.OpDefine.GP_Replace;
                    else if (LastGamepadOpTarget == GamepadOpTarget.SkillNodeSlot)
                        ops |= WorkshopOpTip.OpDefine.GP_Connect;
                    WorkshopOpTipPanel.Show(ops);
                    break;
                // The based-on node is treated like an inventory node: its map fits are lit, and
                // only return, area switch and detail are offered.
                case GamepadOpTarget.BasedOnSkillNode:
                    ShowMapSkillNodeReplaceableByNode(BasedOnSkillNode.SkillNode);
                    ShowAvailableSlotToInventory(BasedOnSkillNode.SkillNode);
                    ShowNodeInfoIfActive(BasedOnSkillNode.SkillNode);
                    SetSwitchBrainHotkeyObjs(true);

                    ops |= WorkshopOpTip.OpDefine.GP_Return;
                    ops |= WorkshopOpTip.OpDefine.GP_AreaSwitch;
                    ops |= SkillNodeInfoUnit.gameObject.activeSelf ? WorkshopOpTip.OpDefine.GP_HideDetail : WorkshopOpTip.OpDefine.GP_ShowDetail;
                    WorkshopOpTipPanel.Show(ops);
                    break;
            }
        }

        /// <summary>
        /// Enters a gamepad state. Every call clears the panning latch and stops panning, then
        /// picks the default target for the state. Returns true in every case.
        /// </summary>
        private bool SetGamepadOpState(GamepadOpState state)
        {
            CurrentGamepadOpState = state;
            continueInSelecting = false;
            StopGamepadMoveMap();

            switch (state)
            {
                case GamepadOpState.Default:
                    SetGamepadOpStateDefault();
                    break;
                case GamepadOpState.SelectOnMap:
                    // Entering map picking clears all marks and tints, then targets the element
                    // nearest the view centre, or nothing when the map is empty.
                    SetMapSkillNodeDefault(); SetSkillNodeSlotDefault(); SetInventorySkillNodeIconDefault(); SetNodeComponentUnitDefault(); SetBasedOnSkillNodeDefault();
                    SetInventoryAreaSelected(false);
                    FindCenterNodeOrSlot(out SkillNodeIcon node, out SkillNodeSlotUnit slot);
                    if (node != null)
                    {
                        CurrentSelectNodeOnMap_Gamepad = node;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNode);
                    }
                    else if (slot != null)
                    {
                        CurrentSelectSlotOnMap_Gamepad = slot;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeSlot);
                    }
                    else
                    {
                        SetCurrentGamepadOpTarget(GamepadOpTarget.None);
                    }
                    break;
                // Choosing a map destination keeps the inventory item's tints from the previous
                // step, so the compatible nodes and slots stay lit while choosing.
                case GamepadOpState.SelectReplaceOrConnectOnMap:
                    SetInventoryAreaSelected(false);
                    FindCenterNodeOrSlot(out SkillNodeIcon node2, out SkillNodeSlotUnit slot2);
                    if (node2 != null)
                    {
                        CurrentSelectNodeReplaceOnMap_Gamepad = node2;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeReplace);
                    }
                    else if (slot2 != null)
                    {
                        CurrentSelectSlotConnectOnMap_Gamepad = slot2;
                        SetCurrentGamepadOpTarget(GamepadOpTarget.SkillNodeSlotConnect);
                    }
                    else
                    {
                        SetCurrentGamepadOpTarget(GamepadOpTarget.None);
                    }
                    break;
                // Entering inventory picking targets the first child of the active tab's
                // container. Sibling order equals list order, so that is the top item. An empty
                // inventory leaves no target.
                case GamepadOpState.SelectOnInventory:
                    SetMapSkillNodeDefault(); SetSkillNodeSlotDefault(); SetInventorySkillNodeIconDefault(); SetNodeComponentUnitDefault(); SetBasedOnSkillNodeDefault();
                    SetInventoryAreaSelected(true);
                    switch (CurInventoryType)
                    {
                        case InventoryType.Single:
                            if (Player.SkillNodeInventory.Count > 0)
                            {
                                CurrentSelectNodeIconOnInventory_Gamepad = IconInventoryTrans.GetChild(0).GetComponent<SkillNodeIcon>();
                                SetCurrentGamepadOpTarget(GamepadOpTarget.InventoryNode);
                            }
                            else
                            {
                                CurrentSelectNodeIconOnInventory_Gamepad = null;
                                SetCurrentGamepadOpTarget(GamepadOpTarget.None);
                            }
                            break;
                        case InventoryType.Component:
                            if (Player.SkillNodeComponentInventory.Count > 0)
                            {
                                CurrentSelectComponentOnInventory_Gamepad = ComponentInventoryTrans.GetChild(0).GetComponent<NodeComponentUnit>();
                                SetCurrentGamepadOpTarget(GamepadOpTarget.InventoryComponent);
                            }
                            else
                            {
                                CurrentSelectComponentOnInventory_Gamepad = null;
                                SetCurrentGamepadOpTarget(GamepadOpTarget.None);
                            }
                            break;
                    }
                    break;
                // Choosing an inventory source keeps the map marks from the picking step, so the
                // picked node or slot stays visible.
                case GamepadOpState.SelectReplaceOrConnectOnInventory:
                    SetInventoryAreaSelected(true);
                    switch (CurInventoryType)
                    {
                        case InventoryType.Single:
                            if (Player.SkillNodeInventory.Count > 0)
                            {
                                CurrentSelectNodeIconReplaceOnInventory_Gamepad = IconInventoryTrans.GetChild(0).GetComponent<SkillNodeIcon>();
                                SetCurrentGamepadOpTarget(GamepadOpTarget.InventoryNodeReplace);
                            }
                            else
                            {
                                CurrentSelectNodeIconReplaceOnInventory_Gamepad = null;
                                SetCurrentGamepadOpTarget(GamepadOpTarget.None);
                            }
                            break;
                        case InventoryType.Component:
                            if (Player.SkillNodeComponentInventory.Count > 0)
                            {
                                CurrentSelectComponentReplaceOnInventory_Gamepad = ComponentInventoryTrans.GetChild(0).GetComponent<NodeComponentUnit>();
                                SetCurrentGamepadOpTarget(GamepadOpTarget.InventoryComponentReplace);
                            }
                            else
                            {
                                CurrentSelectComponentReplaceOnInventory_Gamepad = null;
                                SetCurrentGamepadOpTarget(GamepadOpTarget.None);
                            }
                            break;
                    }
                    break;
                // Focuses the based-on node. Map and inventory marks are cleared first; the
                // based-on node's own mark is set directly, not reset.
                case GamepadOpState.SelectBasedOnSkillNode:
                    SetMapSkillNodeDefault(); SetSkillNodeSlotDefault(); SetInventorySkillNodeIconDefault(); SetNodeComponentUnitDefault();
                    BasedOnSkillNode.SetSelState(NodeSelState.Selected);
                    SetInventoryAreaSelected(false);
                    SetCurrentGamepadOpTarget(GamepadOpTarget.BasedOnSkillNode);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Gamepad idle look: only the return tip, no marks, no inventory frame, no brain-switch
        /// hints.
        /// </summary>
        private void SetGamepadOpStateDefault()
        {
            WorkshopOpTipPanel.Show(WorkshopOpTip.OpDefine.GP_Return);
            SetNodeMapAndInventoryIconDefault();
            SetInventoryAreaSelected(false);
            SetSwitchBrainHotkeyObjs(false);
        }

        private void SetInventoryAreaSelected(bool show)
        {
            InventoryAreaSelObj.SetActive(show);
        }

        /// <summary>
        /// Returns either the node or the slot nearest the view centre, never both. Brain icons
        /// sort last, so a brain is returned only when it is the sole icon. A slot wins ties: a
        /// node at squared distance 1600 loses to a slot at 900.
        /// </summary>
        private void FindCenterNodeOrSlot(out SkillNodeIcon nodeUnit, out SkillNodeSlotUnit slotUnit)
        {
            nodeUnit = null;
            slotUnit = null;
            var nodes = SkillNodeIcons.OrderBy(nu => nu.SkillNode is BrainNode ? double.MaxValue : DistanceFromViewCenter(nu.transform));
            var slots = SkillNodeSlotUnits.OrderBy(su => DistanceFromViewCenter(su.transform));
            SkillNodeIcon n = nodes.FirstOrDefault();
            SkillNodeSlotUnit s = slots.FirstOrDefault();
            if (n == null)
                slotUnit = s;
            else if (s == null)
                nodeUnit = n;
            else if (DistanceFromViewCenter(s.transform) > DistanceFromViewCenter(n.transform))
                nodeUnit = n;
            else
                slotUnit = s;
        }

        /// <summary>
        /// Keyboard centre search. Unlike FindCenterNodeOrSlot it does not push brain icons last,
        /// so the brain can be chosen.
        /// </summary>
        private SkillNodeIcon FindCenterNode()
        {
            return SkillNodeIcons.OrderBy(nu => DistanceFromViewCenter(nu.transform)).FirstOrDefault();
        }

        /// <summary>
        /// Squared distance from the point half the view width along x and at y 0, in the map's
        /// parent space. Skipping the square root keeps the ordering the same.
        /// </summary>
        private double DistanceFromViewCenter(Transform transform)
        {
            Vector2 relativePos = (Vector2)transform.localPosition + WorkshopAreaTrans.anchoredPosition;
            float x = relativePos.x - (WorkshopAreaViewTrans.rect.width / 2);
            float y = relativePos.y;
            return x * x + y * y;
        }

        /// <summary>
        /// Shows or hides every brain-switch hint object together.
        /// </summary>
        private void SetSwitchBrainHotkeyObjs(bool show)
        {
            foreach (var item in SwitchBrainHotkeyObjs)
            {
                item.SetActive(show);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Keyboard entry selection: the nearest map icon becomes the selected node. With no icons,
        /// the brain is selected and shown in an open detail panel.
        /// </summary>
        private void TryShowCenterNodeOnKeyboardMode()
        {
            SkillNodeIcon centerNode = FindCenterNode();
            if (centerNode != null)
            {
                CurrentSelectMapSkillNode = centerNode;
                SetMouseOperationState(MouseOpState.SelectSkillNodeUnit);
            }
            else
            {
                SetMouseOpStateDefault();
                ShowBrainSelect();
                ShowNodeInfoIfActive(BrainNode);
            }
        }
    }
}
