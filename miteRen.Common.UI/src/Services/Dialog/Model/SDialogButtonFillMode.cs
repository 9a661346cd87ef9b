/*
 * Names the four fill styles a dialog button can take.
 */
namespace miteRen.Common.UI.Services.Dialog.Model;

public enum SDialogButtonFillMode
{
    Solid, Flat, Outline, Link
}
