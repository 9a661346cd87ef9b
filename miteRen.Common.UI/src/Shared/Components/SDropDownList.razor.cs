using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components;

/// <summary>
/// SDropDownList
/// </summary>
public partial class SDropDownList<TItem, TValue> : TelerikDropDownList<TItem, TValue>
{
}
