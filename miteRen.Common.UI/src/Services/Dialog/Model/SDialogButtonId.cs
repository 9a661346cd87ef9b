namespace miteRen.Common.UI.Services.Dialog.Model;

/// <summary>
/// Which button of a dialog was pressed. btnYes is the default value, so a message box's yes
/// button counts as a submit button (see SDialogButton.IsSubmitButton).
/// </summary>
public enum SDialogButtonId
{
    btnYes, btnNo, btnOk, btnCancel, btnConfirm, Continue, COMPLETE, Action, Custom, CustomButton1, CustomButton2, FileUpload, Help, NoSynchronize, Other,
    // The same buttons under the names other callers use.
    Ok = btnOk, OK = btnOk, Cancel = btnCancel, Confirm = btnConfirm, ConfirmButton = btnConfirm, Yes = btnYes, No = btnNo
}
