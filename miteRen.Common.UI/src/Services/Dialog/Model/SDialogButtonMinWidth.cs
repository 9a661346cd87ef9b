/*
 * Choices for a dialog button's minimum width, including no minimum.
 */
namespace miteRen.Common.UI.Services.Dialog.Model;

public enum SDialogButtonMinWidth
{
    None, MinWidth60, MinWidth80, MinWidth100, MinWidth120, MinWidth140
}
