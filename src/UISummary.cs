using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// End-of-run summary; Confirm or Return/Escape ends the run save and goes back to the title. After an endless run
    /// with reserve points it lists the run's nodes to reserve for the next endless start (Confirm then toggles the pick).
    /// </summary>
    public class UISummary : UIMain
    {
        [SerializeField] private Text InfoText;
        [SerializeField] private Button ReturnBtn;

        protected override void Awake()
        {
            base.Awake();
            ReturnBtn.AddClickOp(OnClickReturn);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickReturn);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnConfirm);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, () => SelectReserve(reserveIndex - 1));
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, () => SelectReserve(reserveIndex + 1));
        }

        public void ShowUI()
        {
            ShowInfo();
            ShowReserve(Player.GetPlayer());
        }

        private void ShowInfo()
        {
            var p = Player.GetPlayer();
            InfoText.text = p == null ? "" : $"{(p.Cleared ? "通关" : "失败").Localize()}  {"关卡数".Localize()} {p.CurFinishedLevelCount}";
        }

        /// <summary>
        /// The summary and the reserve list are rebuilt in the current language; the picks stay.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            ShowInfo();
            RefreshReserve();
        }

        private void OnClickReturn()
        {
            ApplyReserve();
            CloseUI();
            GameSaveManager.Instance.DeleteSave();
            UIManager.Instance.ShowUIContent<UIStartGame>(nameof(UIStartGame), UILayerType.General).ShowUI();
        }

        #region Endless reserve
        /// <summary>
        /// Holds one item (a Text and a Button) per node on offer.
        /// </summary>
        [SerializeField] private RectTransform ReserveListTrans;
        /// <summary>
        /// Shows the nodes picked of the reserve points earned.
        /// </summary>
        [SerializeField] private Text ReserveCountText;
        private readonly List<SkillNode> reserveNodes = new List<SkillNode>();
        private readonly List<SkillNode> reservePicked = new List<SkillNode>();
        private readonly List<Text> reserveItems = new List<Text>();
        private int reserveIndex;

        /// <summary>
        /// Lists the run's nodes (brains left out) when an endless run ended and reserve points were earned;
        /// otherwise the list and count stay hidden.
        /// </summary>
        private void ShowReserve(Player p)
        {
            foreach (var item in reserveItems)
            {
                Destroy(item.gameObject);
            }
            reserveItems.Clear();
            reserveNodes.Clear();
            reservePicked.Clear();
            reserveIndex = 0;
            bool show = p != null && p.EndlessMode && GameData.GetData().GetEndlessReservePoints() > 0;
            ReserveListTrans.gameObject.SetActive(show);
            ReserveCountText.gameObject.SetActive(show);
            if (!show)
            {
                return;
            }
            foreach (var node in p.AllSkillNodes)
            {
                if (node is BrainNode)
                {
                    continue;
                }
                int i = reserveNodes.Count;
                reserveNodes.Add(node);
                var go = new GameObject($"node_{i}");
                go.transform.SetParent(ReserveListTrans, false);
                reserveItems.Add(go.AddComponent<Text>());
                go.AddComponent<Button>().AddClickOp(() => ToggleReserve(i));
            }
            RefreshReserve();
        }

        /// <summary>
        /// Confirm toggles the selected node while the reserve list shows, else returns.
        /// </summary>
        private void OnConfirm()
        {
            if (reserveNodes.Count == 0)
            {
                OnClickReturn();
                return;
            }
            ToggleReserve(reserveIndex);
        }

        private void SelectReserve(int i)
        {
            if (reserveNodes.Count == 0)
            {
                return;
            }
            reserveIndex = (i + reserveNodes.Count) % reserveNodes.Count;
            RefreshReserve();
        }

        /// <summary>
        /// Picks or drops a node; a pick beyond the reserve points is refused.
        /// </summary>
        private void ToggleReserve(int i)
        {
            reserveIndex = i;
            var node = reserveNodes[i];
            if (!reservePicked.Remove(node) && reservePicked.Count < GameData.GetData().GetEndlessReservePoints())
            {
                reservePicked.Add(node);
            }
            RefreshReserve();
        }

        private void RefreshReserve()
        {
            for (int k = 0; k < reserveItems.Count; k++)
            {
                var mark = reservePicked.Contains(reserveNodes[k]) ? "[x]" : "[ ]";
                reserveItems[k].text = $"{(k == reserveIndex ? ">" : " ")} {mark} {SkillNodeIcon.NodeName(reserveNodes[k])}";
            }
            ReserveCountText.text = "保留节点提示".Localize() + $"{reservePicked.Count}/{GameData.GetData().GetEndlessReservePoints()}";
        }

        /// <summary>
        /// Stores the pick for the next endless start of this character and difficulty, and saves it.
        /// </summary>
        private void ApplyReserve()
        {
            if (reserveNodes.Count == 0)
            {
                return;
            }
            GameData.GetData().ReserveSkillNode(Player.GetPlayer(), new List<SkillNode>(reservePicked));
            GameDataManager.Instance.Save(GameData.GetData());
            reserveNodes.Clear();
        }
        #endregion
    }
}
