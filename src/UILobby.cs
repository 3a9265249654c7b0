using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// The hub between levels of a run: shows where the run stands. Continue (Confirm) enters the next level,
    /// Train the training map, Return (Escape) saves the run and goes back to the title. The nodes looted in
    /// the level just finished are listed; choosing one opens the workshop based on it.
    /// </summary>
    public class UILobby : UIMain
    {
        [SerializeField] private Text InfoText;
        [SerializeField] private Button ContinueBtn;
        [SerializeField] private Button TrainBtn;
        [SerializeField] private Button ReturnBtn;
        /// <summary>
        /// Holds one button per looted node.
        /// </summary>
        [SerializeField] private RectTransform LootedTrans;

        protected override void Awake()
        {
            base.Awake();
            ContinueBtn.AddClickOp(OnClickContinue);
            TrainBtn.AddClickOp(OnClickTrain);
            ReturnBtn.AddClickOp(OnClickReturn);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickContinue);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickReturn);
            SingletonObj<EventHub>.I.OnWorkShopClose += OnWorkShopClose;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonObj<EventHub>.I.OnWorkShopClose -= OnWorkShopClose;
        }

        /// <summary>
        /// The list and the cells follow the edits made in the workshop opened from here.
        /// </summary>
        private void OnWorkShopClose()
        {
            if (gameObject.activeSelf) ShowUI();
        }

        public void ShowUI()
        {
            var p = Player.GetPlayer();
            int levels = p == null ? 0 : CsvManager.Instance.GetRunLevels(p.PlayerGameData.Difficulty).Count;
            InfoText.text = p == null ? "" : $"{"关卡".Localize()} {p.CurLevelCount}{(p.EndlessMode ? "" : "/" + levels)}{(p.CurLevelFinished ? " " + "已完成".Localize() : "")}  {"生命".Localize()} {p.HP}/{p.MaxHP}  {"细胞".Localize()} {p.Cell}  {"已拾取".Localize()} {p.LevelLooted.Count}";
            foreach (Transform t in LootedTrans)
            {
                Destroy(t.gameObject);
            }
            if (p == null) return;
            foreach (var node in p.LevelLooted)
            {
                // a looted node recycled since is no longer the player's
                if (!p.AllSkillNodes.Contains(node)) continue;
                var item = new GameObject($"Looted_{node.ID}").AddComponent<Button>();
                item.transform.SetParent(LootedTrans, false);
                item.gameObject.AddComponent<Text>().text = SkillNodeIcon.NodeName(node);
                item.AddClickOp(() => OnClickLooted(node));
            }
        }

        /// <summary>
        /// Opens the workshop with the looted node as its based-on node.
        /// </summary>
        private void OnClickLooted(SkillNode node)
        {
            UIManager.Instance.ShowUIContent<UISkillWorkshop>(nameof(UISkillWorkshop), UILayerType.General).ShowUI(node);
        }

        /// <summary>
        /// The run info is rebuilt in the current language.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            ShowUI();
        }

        private void OnClickContinue()
        {
            CloseUI();
            MapSceneManager.Instance.EnterNextLevel();
        }

        private void OnClickTrain()
        {
            CloseUI();
            MapSceneManager.Instance.EnterTrainMapScene();
        }

        private void OnClickReturn()
        {
            CloseUI();
            GameSaveManager.Instance.RecordPlayer();
            UIManager.Instance.ShowUIContent<UIStartGame>(nameof(UIStartGame), UILayerType.General).ShowUI();
        }
    }
}
