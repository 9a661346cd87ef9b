/*
 * Enumerates two modes, View and Edit; the default value is View.
 */
namespace miteRen.Common.UI.Shared.Model
{
    public enum GridTilesViewState
    {
        View,
        Edit
    }
}
