/*
 * Compact switch with a fixed 16px height, a width taken from SwitchWidth, which defaults to 30px,
 * and no labels.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components;

public partial class SSmallSwitch<T> : SSwitch<T>
{
    [Parameter] public string SwitchWidth { get; set; } = "30px";

    protected override void OnInitialized()
    {

        // These values are set before base.OnInitialized, so SSwitch sees HasLabels as false and
        // blanks the labels. Any Height or HasLabels passed by the caller is overwritten.
        Height = "16px";
        Width = SwitchWidth;
        HasLabels = false;
        base.OnInitialized();
    }

}
