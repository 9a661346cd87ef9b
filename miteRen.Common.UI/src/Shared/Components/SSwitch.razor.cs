/*
 * Fills in the switch labels after the base component initializes: empty labels get localized
 * On/Off texts, or both labels become blank when HasLabels is false.
 */
#pragma warning disable BL0007 // Component parameters should be auto properties
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components;

public partial class SSwitch<T> : TelerikSwitch<T>
{
    [Parameter] public string Height { get; set; }
    [Parameter] public bool HasLabels { get; set; } = true;


    protected override void OnInitialized()
    {
        base.OnInitialized();

        if (HasLabels)
        {
            // Only null or empty labels are replaced, so labels passed by the caller are kept.
            if (string.IsNullOrEmpty(OnLabel)) OnLabel = Loc.GetCommonTextOn();
            if (string.IsNullOrEmpty(OffLabel)) OffLabel = Loc.GetCommonTextOff();
        }
        else
        {
            // Both labels are overwritten here, even ones the caller passed.
            OnLabel = " ";
            OffLabel = " ";
        }


    }

}
