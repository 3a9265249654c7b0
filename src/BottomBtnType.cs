namespace Dradavio
{
    /// <summary>
    /// The buttons of the bottom bar (GeneralBottomBtns), one per action a panel can offer.
    /// </summary>
    public enum BottomBtnType
    {
        Detail,
        GiveUp,
        Confirm,
        Return,
        Upgrade,
        Inventory,
        Switch,
        Purchase,
        SkillNode,
        Continue,
        TrainSetting,
        Retry,
        Reserve,
        CancelReserve,
        Reset,
        ReturnToMainMenu,
        SwitchInFun,
        SkipUpload,
        Pause,
    }
}
