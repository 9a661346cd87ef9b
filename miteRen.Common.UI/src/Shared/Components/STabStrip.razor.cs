using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components;

public partial class STabStrip : TelerikTabStrip
{
}
