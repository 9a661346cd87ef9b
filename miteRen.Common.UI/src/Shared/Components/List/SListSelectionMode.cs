/*
 * Whether a list allows no, one or several selected items.
 */
namespace miteRen.Common.UI.Shared.Components.List;

public enum SListSelectionMode
{
    None,
    Single,
    Multiple
}
