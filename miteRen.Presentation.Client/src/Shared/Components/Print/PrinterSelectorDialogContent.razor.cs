/*
 * Shows a labelled dropdown of printers and hands the picked printer's Id to a dialog host.
 * OnInitializedAsync loads the printer list from the print service and the render binds it to the
 * dropdown. Each selection writes the picked Id into the private Id property, and GetComponentData
 * later returns that value.
 */
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using ClientLocalizer = GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer;

namespace miteRen.Presentation.Client.Shared.Components.Print;

/// <summary>
/// Returns the Id of the chosen printer, or an empty string when nothing was chosen.
/// </summary>
public class PrinterSelectorDialogContent : ComponentBase, IComponentDataProvider
{
    [Parameter]
    public List<PosHardwareDto> Printers { get; set; } = new List<PosHardwareDto>();
    /// <summary>
    /// Holds the ValueField of the picked item, so it is an Id and not the printer name shown.
    /// </summary>
    private string Id { get; set; } = string.Empty;
    [Inject] private ClientLocalizer Loc { get; set; }
    [Inject] private IPosPrintService PrintService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SLabelDropdownList<PosHardwareDto, string>>(0);
        builder.AddComponentParameter(1, "Label", Loc.GetReportsPrinters());
        builder.AddComponentParameter(2, "Data", Printers);
        // The list shows PrinterName while the selection is matched on Id.
        builder.AddComponentParameter(3, "TextField", "PrinterName");
        builder.AddComponentParameter(4, "ValueField", "Id");
        builder.AddComponentParameter(5, "Value", Id);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Id = value));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The list loaded from the print service replaces whatever Printers the parent passed in
        // as a parameter.
        Printers = await PrintService.GetPrinters();
    }

    public async Task<object> GetComponentData()
    {
        // Id is read when the host calls this method, so the result is the last selection made
        // before then.
        return await Task.FromResult(Id);
    }


}
