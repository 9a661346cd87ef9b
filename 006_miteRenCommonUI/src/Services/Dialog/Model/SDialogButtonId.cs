namespace miteRen.Common.UI.Services.Dialog.Model;

public enum SDialogButtonId
{
    btnOk, btnCancel, btnConfirm, btnYes, btnNo, Ok, OK, Cancel, Confirm, ConfirmButton, Yes, No, Continue, COMPLETE, Action, Custom, CustomButton1, CustomButton2, FileUpload, Help, NoSynchronize, Other
}
