/*
 * Values naming dialog button kinds; Ok and OK are distinct members.
 */
namespace miteRen.Common.UI.Services.Dialog.Model;

public enum SDialogButtonType
{
    btnWhite, btnPrimary, btnRed, btnGreen, btnCustom, Ok, OK, Cancel, Confirm, Primary, Active, Warning, Critical, Destroy
}
