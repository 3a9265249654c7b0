/*
 * Shows a context-dependent row of bottom action buttons and routes their clicks to callbacks
 * supplied by the caller. Awake wires each of the 19 Button components once to a private
 * forwarder, and each forwarder invokes whichever Action field is stored for that button at click
 * time. Show is the only code here that sets those Action fields and the visibility of each
 * button's object and its Pad counterpart: it clears everything, then enables and binds only the
 * types passed in. Update switches between the Keyboard and Controller roots every frame from the
 * current input mode. SetGiveUpCellNum mirrors one number into the text of both roots.
 */
using Dradavio;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Overrides Awake and Update from UIContent and calls the base version first in each.
    /// </summary>
    public class GeneralBottomBtns : UIContent
    {
        /// <summary>
        /// Button components whose clicks are registered in Awake. Show never toggles them
        /// directly, only the matching ...Obj fields below, so a button disappears only if it is
        /// that object or sits under it.
        /// </summary>
        [SerializeField]
        Button DetailBtn;
        [SerializeField]
        Button GiveUpBtn;
        [SerializeField]
        Button ConfirmBtn;
        [SerializeField]
        Button ReturnBtn;
        [SerializeField]
        Button UpgradeBtn;
        [SerializeField]
        Button InventoryBtn;
        [SerializeField]
        Button SwitchBtn;
        [SerializeField]
        Button PurchaseBtn;
        [SerializeField]
        Button SkillNodeBtn;
        [SerializeField]
        Button ContinueBtn;
        [SerializeField]
        Button TrainSettingBtn;
        [SerializeField]
        Button RetryBtn;
        [SerializeField]
        Button ReserveBtn;
        [SerializeField]
        Button CancelReserveBtn;
        [SerializeField]
        Button ResetReserveBtn;
        [SerializeField]
        Button ReturnToMainMenuBtn;
        [SerializeField]
        Button SwitchInFunBtn;
        [SerializeField]
        Button SkipUploadBtn;
        [SerializeField]
        Button PauseBtn;
        /// <summary>
        /// Objects that Show turns off and on for each button type. TrainSettingObj belongs to
        /// TrainSettingBtn even though its name breaks the ...BtnObj pattern.
        /// </summary>
        [SerializeField]
        GameObject DetailBtnObj;
        [SerializeField]
        GameObject GiveUpBtnObj;
        [SerializeField]
        GameObject ConfirmBtnObj;
        [SerializeField]
        GameObject ReturnBtnObj;
        [SerializeField]
        GameObject UpgradeBtnObj;
        [SerializeField]
        GameObject InventoryBtnObj;
        [SerializeField]
        GameObject SwitchBtnObj;
        [SerializeField]
        GameObject PurchaseBtnObj;
        [SerializeField]
        GameObject SkillNodeBtnObj;
        [SerializeField]
        GameObject ContinueBtnObj;
        [SerializeField]
        GameObject TrainSettingObj;
        [SerializeField]
        GameObject RetryBtnObj;
        [SerializeField]
        GameObject ReserveBtnObj;
        [SerializeField]
        GameObject CancelReserveBtnObj;
        [SerializeField]
        GameObject ResetReserveBtnObj;
        [SerializeField]
        GameObject ReturnToMainMenuBtnObj;
        [SerializeField]
        GameObject SwitchInFunBtnObj;
        [SerializeField]
        GameObject SkipUploadBtnObj;
        [SerializeField]
        GameObject PauseBtnObj;
        /// <summary>
        /// A second object for each button type. Show toggles it in step with the matching ...Obj,
        /// so both sets show the same selection of types.
        /// </summary>
        [SerializeField]
        GameObject PadDetail;
        [SerializeField]
        GameObject PadGiveUp;
        [SerializeField]
        GameObject PadConfirm;
        [SerializeField]
        GameObject PadReturn;
        [SerializeField]
        GameObject PadUpgrade;
        [SerializeField]
        GameObject PadInventory;
        [SerializeField]
        GameObject PadSwitch;
        [SerializeField]
        GameObject PadPurchase;
        [SerializeField]
        GameObject PadSkillNode;
        [SerializeField]
        GameObject PadContinue;
        [SerializeField]
        GameObject PadTrainSetting;
        [SerializeField]
        GameObject PadRetry;
        [SerializeField]
        GameObject PadReserve;
        [SerializeField]
        GameObject PadCancelReserve;
        [SerializeField]
        GameObject PadResetReserve;
        [SerializeField]
        GameObject PadReturnToMainMenu;
        [SerializeField]
        GameObject PadSwitchInFun;
        [SerializeField]
        GameObject PadSkipUpload;
        [SerializeField]
        GameObject PadPause;
        /// <summary>
        /// Root that Update turns on only while the input mode is Keyboard.
        /// </summary>
        [SerializeField]
        GameObject Keyboard;
        /// <summary>
        /// SetGiveUpCellNum writes to this text and to PadCellNumText together, so the number stays
        /// the same when Update flips between the two roots.
        /// </summary>
        [SerializeField]
        Text KeyboardCellNumText;
        /// <summary>
        /// Root that Update turns on only while the input mode is Gamepad. In any other mode both
        /// this root and Keyboard end up hidden.
        /// </summary>
        [SerializeField]
        GameObject Controller;
        [SerializeField]
        Text PadCellNumText;

        /// <summary>
        /// Per-button callbacks that each Show call replaces as a whole. A null field turns that
        /// button's click into a no-op through the ?.Invoke in its forwarder.
        /// </summary>
        Action Action_OnClickDetailBtn;
        Action Action_OnClickGiveUpBtn;
        Action Action_OnClickConfirmBtn;
        Action Action_OnClickReturnBtn;
        Action Action_OnClickUpgradeBtn;
        Action Action_OnClickInventoryBtn;
        Action Action_OnClickSwitchBtn;
        Action Action_OnClickPurchaseBtn;
        Action Action_OnClickSkillNodeBtn;
        Action Action_OnClickContinueBtn;
        Action Action_OnClickTrainSettingBtn;
        Action Action_OnClickRetryBtn;
        Action Action_OnClickReserveBtn;
        Action Action_OnClickCancelReserveBtn;
        Action Action_OnClickResetReserveBtn;
        Action Action_OnClickReturnToMainMenuBtn;
        Action Action_OnClickSwitchInFunBtn;
        Action Action_OnClickSkipUploadBtn;
        Action Action_OnClickPauseBtn;

        /// <summary>
        /// Registers each button once with a fixed forwarder rather than with the caller's
        /// callback. Later Show calls can then change what a click does just by swapping the Action
        /// fields, without adding or removing listeners.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            OpManagerExt.AddClickOp(DetailBtn, OnClickDetailBtn, true);
            OpManagerExt.AddClickOp(GiveUpBtn, OnClickGiveUpBtn, true);
            OpManagerExt.AddClickOp(ConfirmBtn, OnClickConfirmBtn, true);
            OpManagerExt.AddClickOp(ReturnBtn, OnClickReturnBtn, true);
            OpManagerExt.AddClickOp(UpgradeBtn, OnClickUpgradeBtn, true);
            OpManagerExt.AddClickOp(InventoryBtn, OnClickInventoryBtn, true);
            OpManagerExt.AddClickOp(SwitchBtn, OnClickSwitchBtn, true);
            OpManagerExt.AddClickOp(PurchaseBtn, OnClickPurchaseBtn, true);
            OpManagerExt.AddClickOp(SkillNodeBtn, OnClickSkillNodeBtn, true);
            OpManagerExt.AddClickOp(ContinueBtn, OnClickContinueBtn, true);
            OpManagerExt.AddClickOp(TrainSettingBtn, OnClickTrainSettingBtn, true);
            OpManagerExt.AddClickOp(RetryBtn, OnClickRetryBtn, true);
            OpManagerExt.AddClickOp(ReserveBtn, OnClickReserveBtn, true);
            OpManagerExt.AddClickOp(CancelReserveBtn, OnClickCancelReserveBtn, true);
            OpManagerExt.AddClickOp(ResetReserveBtn, OnClickResetReserveBtn, true);
            OpManagerExt.AddClickOp(ReturnToMainMenuBtn, OnClickReturnToMainMenuBtn, true);
            OpManagerExt.AddClickOp(SwitchInFunBtn, OnClickSwitchInFunBtn, true);
            OpManagerExt.AddClickOp(SkipUploadBtn, OnClickSkipUploadBtn, true);
            OpManagerExt.AddClickOp(PauseBtn, OnClickPauseBtn, true);
        }

        /// <summary>
        /// Each forwarder reads its Action field when the click happens, not when it was
        /// registered, so it runs whatever Show bound most recently. Before the first Show every
        /// field is null and clicks do nothing.
        /// </summary>
        void OnClickDetailBtn()
        {
            Action_OnClickDetailBtn?.Invoke();
        }
        void OnClickGiveUpBtn()
        {
            Action_OnClickGiveUpBtn?.Invoke();
        }
        void OnClickConfirmBtn()
        {
            Action_OnClickConfirmBtn?.Invoke();
        }
        void OnClickReturnBtn()
        {
            Action_OnClickReturnBtn?.Invoke();
        }
        void OnClickUpgradeBtn()
        {
            Action_OnClickUpgradeBtn?.Invoke();
        }
        void OnClickInventoryBtn()
        {
            Action_OnClickInventoryBtn?.Invoke();
        }
        void OnClickSwitchBtn()
        {
            Action_OnClickSwitchBtn?.Invoke();
        }
        void OnClickPurchaseBtn()
        {
            Action_OnClickPurchaseBtn?.Invoke();
        }
        void OnClickSkillNodeBtn()
        {
            Action_OnClickSkillNodeBtn?.Invoke();
        }
        void OnClickContinueBtn()
        {
            Action_OnClickContinueBtn?.Invoke();
        }
        void OnClickTrainSettingBtn()
        {
            Action_OnClickTrainSettingBtn?.Invoke();
        }
        void OnClickRetryBtn()
        {
            Action_OnClickRetryBtn?.Invoke();
        }
        void OnClickReserveBtn()
        {
            Action_OnClickReserveBtn?.Invoke();
        }
        void OnClickCancelReserveBtn()
        {
            Action_OnClickCancelReserveBtn?.Invoke();
        }
        void OnClickResetReserveBtn()
        {
            Action_OnClickResetReserveBtn?.Invoke();
        }
        void OnClickReturnToMainMenuBtn()
        {
            Action_OnClickReturnToMainMenuBtn?.Invoke();
        }
        void OnClickSwitchInFunBtn()
        {
            Action_OnClickSwitchInFunBtn?.Invoke();
        }
        void OnClickSkipUploadBtn()
        {
            Action_OnClickSkipUploadBtn?.Invoke();
        }
        void OnClickPauseBtn()
        {
            Action_OnClickPauseBtn?.Invoke();
        }

        /// <summary>
        /// Re-checks the input mode on every frame, so the Keyboard and Controller roots follow a
        /// change in CurInputMode without any event being needed.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            // The two roots are set independently. Exactly one is active when the mode is Keyboard
            // or Gamepad, and neither is active for any other mode.
            Keyboard.SetActive(
                CustomInputManager.Instance.CurInputMode == InputMode.Keyboard
            );
            Controller.SetActive(
                CustomInputManager.Instance.CurInputMode == InputMode.Gamepad
            );
        }

        /// <summary>
        /// Takes any number of (type, callback) pairs and makes them the complete set of visible
        /// buttons. Any type not listed is hidden and unbound, so callers must pass every button
        /// they want on each call. For example, Show((Confirm, a), (Return, b)) leaves only Confirm
        /// and Return visible, and their clicks run a and b.
        /// </summary>
        public void Show(params
            (
                BottomBtnType type,
                Action onClick
            )[] ps
        )
        {
            // Step one hides every button object, including TrainSettingObj at the end of the
            // list, so nothing from the previous Show call stays visible.
            DetailBtnObj.SetActive(false);
            GiveUpBtnObj.SetActive(false);
            ConfirmBtnObj.SetActive(false);
            ReturnBtnObj.SetActive(false);
            UpgradeBtnObj.SetActive(false);
            InventoryBtnObj.SetActive(false);
            SwitchBtnObj.SetActive(false);
            PurchaseBtnObj.SetActive(false);
            SkillNodeBtnObj.SetActive(false);
            ContinueBtnObj.SetActive(false);
            RetryBtnObj.SetActive(false);
            ReserveBtnObj.SetActive(false);
            CancelReserveBtnObj.SetActive(false);
            ResetReserveBtnObj.SetActive(false);
            ReturnToMainMenuBtnObj.SetActive(false);
            SwitchInFunBtnObj.SetActive(false);
            SkipUploadBtnObj.SetActive(false);
            PauseBtnObj.SetActive(false);
            TrainSettingObj.SetActive(false);

            // Step two hides the Pad object of every type in the same way.
            PadDetail.SetActive(false);
            PadGiveUp.SetActive(false);
            PadConfirm.SetActive(false);
            PadReturn.SetActive(false);
            PadUpgrade.SetActive(false);
            PadInventory.SetActive(false);
            PadSwitch.SetActive(false);
            PadPurchase.SetActive(false);
            PadSkillNode.SetActive(false);
            PadContinue.SetActive(false);
            PadRetry.SetActive(false);
            PadReserve.SetActive(false);
            PadCancelReserve.SetActive(false);
            PadResetReserve.SetActive(false);
            PadReturnToMainMenu.SetActive(false);
            PadSwitchInFun.SetActive(false);
            PadSkipUpload.SetActive(false);
            PadPause.SetActive(false);
            PadTrainSetting.SetActive(false);

            // Step three drops every stored callback. A type left out of this call therefore keeps
            // no callback from an earlier call, and a call with no pairs turns every click into a
            // no-op.
            Action_OnClickDetailBtn = null;
            Action_OnClickGiveUpBtn = null;
            Action_OnClickConfirmBtn = null;
            Action_OnClickReturnBtn = null;
            Action_OnClickUpgradeBtn = null;
            Action_OnClickInventoryBtn = null;
            Action_OnClickSwitchBtn = null;
            Action_OnClickPurchaseBtn = null;
            Action_OnClickSkillNodeBtn = null;
            Action_OnClickContinueBtn = null;
            Action_OnClickRetryBtn = null;
            Action_OnClickReserveBtn = null;
            Action_OnClickCancelReserveBtn = null;
            Action_OnClickResetReserveBtn = null;
            Action_OnClickReturnToMainMenuBtn = null;
            Action_OnClickSwitchInFunBtn = null;
            Action_OnClickSkipUploadBtn = null;
            Action_OnClickPauseBtn = null;
            Action_OnClickTrainSettingBtn = null;

            // Pairs are applied in order. If a type appears twice, its objects are simply turned
            // on again and the later callback overwrites the earlier one. A null callback still
            // shows the button, but clicking it does nothing.
            foreach (var (t, a) in ps)
            {
                // There is no default case, so any BottomBtnType value not listed here is skipped
                // and its objects stay hidden.
                switch (t)
                {
                    case BottomBtnType.Detail:
                        DetailBtnObj.SetActive(true);
                        PadDetail.SetActive(true);
                        Action_OnClickDetailBtn = a;
                        break;
                    case BottomBtnType.GiveUp:
                        GiveUpBtnObj.SetActive(true);
                        PadGiveUp.SetActive(true);
                        Action_OnClickGiveUpBtn = a;
                        break;
                    case BottomBtnType.Confirm:
                        ConfirmBtnObj.SetActive(true);
                        PadConfirm.SetActive(true);
                        Action_OnClickConfirmBtn = a;
                        break;
                    case BottomBtnType.Return:
                        ReturnBtnObj.SetActive(true);
                        PadReturn.SetActive(true);
                        Action_OnClickReturnBtn = a;
                        break;
                    case BottomBtnType.Upgrade:
                        UpgradeBtnObj.SetActive(true);
                        PadUpgrade.SetActive(true);
                        Action_OnClickUpgradeBtn = a;
                        break;
                    case BottomBtnType.Inventory:
                        InventoryBtnObj.SetActive(true);
                        PadInventory.SetActive(true);
                        Action_OnClickInventoryBtn = a;
                        break;
                    case BottomBtnType.Switch:
                        SwitchBtnObj.SetActive(true);
                        PadSwitch.SetActive(true);
                        Action_OnClickSwitchBtn = a;
                        break;
                    case BottomBtnType.Purchase:
                        PurchaseBtnObj.SetActive(true);
                        PadPurchase.SetActive(true);
                        Action_OnClickPurchaseBtn = a;
                        break;
                    case BottomBtnType.SkillNode:
                        SkillNodeBtnObj.SetActive(true);
                        PadSkillNode.SetActive(true);
                        Action_OnClickSkillNodeBtn = a;
                        break;
                    case BottomBtnType.Continue:
                        ContinueBtnObj.SetActive(true);
                        PadContinue.SetActive(true);
                        Action_OnClickContinueBtn = a;
                        break;
                    // TrainSetting toggles TrainSettingObj and PadTrainSetting, the two objects
                    // whose names break the usual pattern, and binds the TrainSetting callback.
                    case BottomBtnType.TrainSetting:
                        TrainSettingObj.SetActive(true);
                        PadTrainSetting.SetActive(true);
                        Action_OnClickTrainSettingBtn = a;
                        break;
                    case BottomBtnType.Retry:
                        RetryBtnObj.SetActive(true);
                        PadRetry.SetActive(true);
                        Action_OnClickRetryBtn = a;
                        break;
                    case BottomBtnType.Reserve:
                        ReserveBtnObj.SetActive(true);
                        PadReserve.SetActive(true);
                        Action_OnClickReserveBtn = a;
                        break;
                    case BottomBtnType.CancelReserve:
                        CancelReserveBtnObj.SetActive(true);
                        PadCancelReserve.SetActive(true);
                        Action_OnClickCancelReserveBtn = a;
                        break;
                    // The Reset type maps to the ResetReserve button's objects and callback.
                    case BottomBtnType.Reset:
                        ResetReserveBtnObj.SetActive(true);
                        PadResetReserve.SetActive(true);
                        Action_OnClickResetReserveBtn = a;
                        break;
                    case BottomBtnType.ReturnToMainMenu:
                        ReturnToMainMenuBtnObj.SetActive(true);
                        PadReturnToMainMenu.SetActive(true);
                        Action_OnClickReturnToMainMenuBtn = a;
                        break;
                    case BottomBtnType.SwitchInFun:
                        SwitchInFunBtnObj.SetActive(true);
                        PadSwitchInFun.SetActive(true);
                        Action_OnClickSwitchInFunBtn = a;
                        break;
                    case BottomBtnType.SkipUpload:
                        SkipUploadBtnObj.SetActive(true);
                        PadSkipUpload.SetActive(true);
                        Action_OnClickSkipUploadBtn = a;
                        break;
                    case BottomBtnType.Pause:
                        PauseBtnObj.SetActive(true);
                        PadPause.SetActive(true);
                        Action_OnClickPauseBtn = a;
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the same number to both the keyboard text and the pad text; for example, 12
        /// becomes "12" in each. The value is then correct whichever root Update has active. It
        /// does not change which buttons are visible.
        /// </summary>
        public void SetGiveUpCellNum(int num)
        {
            KeyboardCellNumText.text = num.ToString();
            PadCellNumText.text = num.ToString();
        }
    }
}
