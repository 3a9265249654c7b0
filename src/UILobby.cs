using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    // The hub between levels of a run: shows where the run stands. Continue (Confirm) enters the next level,
    // Train the training map, Return (Escape) saves the run and goes back to the title.
    public class UILobby : UIMain
    {
        [SerializeField] private Text InfoText;
        [SerializeField] private Button ContinueBtn;
        [SerializeField] private Button TrainBtn;
        [SerializeField] private Button ReturnBtn;

        protected override void Awake()
        {
            base.Awake();
            ContinueBtn.AddClickOp(OnClickContinue);
            TrainBtn.AddClickOp(OnClickTrain);
            ReturnBtn.AddClickOp(OnClickReturn);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickContinue);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickReturn);
        }

        public void ShowUI()
        {
            var p = Player.GetPlayer();
            int levels = p == null ? 0 : CsvManager.Instance.GetRunLevels(p.PlayerGameData.Difficulty).Count;
            InfoText.text = p == null ? "" : $"{"关卡".Localize()} {p.CurLevelCount}{(p.EndlessMode ? "" : "/" + levels)}{(p.CurLevelFinished ? " " + "已完成".Localize() : "")}  {"生命".Localize()} {p.HP}/{p.MaxHP}  {"细胞".Localize()} {p.Cell}  {"已拾取".Localize()} {p.LevelLooted.Count}";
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
