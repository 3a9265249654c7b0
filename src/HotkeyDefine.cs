namespace Dradavio
{
    /// <summary>
    /// Logical inputs panels bind with UIMain.AddHotkey*; CustomInputManager maps them to keys and pad controls.
    /// </summary>
    public enum HotkeyDefine
    {
        Confirm,
        Escape,
        MoveUp,
        MoveDown,
        MoveLeft,
        MoveRight,
        DirectionMove, // left stick
        GeneralLB,
        GeneralRB,
        Inventory,
        TrainOpenSetting,
        SkillNodeComponentOp,
        Detail,
        SkillNodeRecycle,
        SkillWorkShopY,
        SkillWorkShopX,
        SkillWorkShopA,
        SkillWorkShopB,
        SkillWorkShopLB,
        SkillWorkShopRB,
        SkillWorkShopLT,
        SkillWorkShopRT,
        SkillWorkShopComponent,
        SkillWorkShopLS,
        RightStick,
    }
}
