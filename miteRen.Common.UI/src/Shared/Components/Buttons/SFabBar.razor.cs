/*
 * Holds the list of SFabModel entries for a bar of floating action buttons; the list defaults to
 * empty.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.UI.Model;

namespace miteRen.Common.UI.Shared.Components.Buttons;

public partial class SFabBar : ComponentBase
{
    [Parameter]
    public IReadOnlyList<SFabModel> FabModels { get; set; } = [];
}
