/*
 * Dialog body that lets the user choose how a void is connected, offering each VoidConnectionType
 * value returned by the enum localizer together with its localized text. The None value is left
 * out when ShowNoneOption is false. The first offered entry is preselected, and GetComponentData
 * hands the current choice back to the host.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Services;
using miteRen.Common.Models;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class InvoiceVoidConnectionTypeDialogContent :  ComponentBase, IComponentDataProvider
{
    [Inject]
    private EnumLocalizer EnumLoc { get; set; }

    [Inject]
    private ClientLocalizer Loc { get; set; }

    [Parameter]
    public bool ShowNoneOption { get; set; } = true;

    private VoidConnectionType SelectedVoidConnectionType { get; set; } = default;

    private List<IdTextModel<VoidConnectionType>> VoidConnectionTypes { get; set; } = new List<IdTextModel<VoidConnectionType>>();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // A null result from the localizer is replaced with an empty dictionary, which leaves the
        // list empty.
        var localizedVoidConnectionTypes = EnumLoc.GetLocalizedEnum<VoidConnectionType>() ?? new Dictionary<VoidConnectionType, string>();

        if (localizedVoidConnectionTypes is not null)
        {
            VoidConnectionTypes = new List<IdTextModel<VoidConnectionType>>();

            foreach (var voidConnectionType in localizedVoidConnectionTypes.Keys)
            {
                if (ShowNoneOption || voidConnectionType != VoidConnectionType.None)
                {
                    VoidConnectionTypes.Add(new IdTextModel<VoidConnectionType>(voidConnectionType, localizedVoidConnectionTypes[voidConnectionType]));
                }
            }

            // Preselects the first entry in the dictionary's key order; with no entries, the
            // selection falls back to the enum's default value.
            SelectedVoidConnectionType = VoidConnectionTypes.FirstOrDefault()?.Id ?? default;
        }
    }

    /// <summary>
    /// Returns the selected enum value boxed as object.
    /// </summary>
    public async Task<object> GetComponentData()
    {
        return await Task.FromResult(SelectedVoidConnectionType);
    }
}
