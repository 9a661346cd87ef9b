/*
 * Lets a user pick a batch number for an item from a searchable grid and hands the result to a
 * host through the data-provider and validator interfaces. The grid's read handler loads the
 * item's batches through the mediator and filters them by the search text. Typing in the search
 * box refilters the list and rebinds the grid. Choosing a row sets SelectedBatchNumber, which
 * IsValid checks against the batch mode and GetComponentData returns.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Services;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Features.Batch.Queries;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Telerik.Blazor.Components;
using miteRen.Common.Enumerations;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class BatchNumberDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject]
    IJSRuntime JS { get; set; } = null!;
    [Inject]
    IMediator Mediator { get; set; } = null!;

    [Inject]
    EnumLocalizer EnumLoc { get; set; } = null!;
    [Inject]
    ClientLocalizer Loc { get; set; } = null!;
    [Parameter]
    public string SelectedBatchNumber { get; set; } = string.Empty;

    [Parameter]
    public ItemDto? Item { get; set; }
    [Parameter]
    public BatchNumberMode BatchNumberMode { get; set; }
    /// <summary>
    /// Batches from the last load whose value contains the search text; this is the list the grid
    /// receives.
    /// </summary>
    private List<BatchDto> ValidBatchNumbers { get; set; } = new();
    /// <summary>
    /// Full unfiltered list from the last load; IsValid's Default check looks here, so a batch
    /// hidden by the current search still counts as found.
    /// </summary>
    private List<BatchDto> BatchNumbers { get; set; } = new();

    private bool Valid { get; set; } = true;

    private TelerikAutoComplete<string> AutoComplete { get; set; } = null!;

    private STextBox TextBox { get; set; } = null!;
    private SearchBox SearchBox { get; set; } = null!;
    private IEnumerable<BatchDto> SelectedBatchNumberDto { get; set; } = Array.Empty<BatchDto>();

    private string Search { get; set; } = string.Empty;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // Non-default modes select the text in batchField and the default mode selects the
            // text in batchSearchBox; both ids are passed to the selectText script function.
            if (BatchNumberMode != BatchNumberMode.Default)
            {
                await JS.InvokeVoidAsync("selectText", "batchField", false, 150);
            }
            else
            {
                await JS.InvokeVoidAsync("selectText", "batchSearchBox", false, 150);
            }
        }
    }

    private TelerikGrid<BatchDto> BatchGrid { get; set; } = null!;

    private async Task OnRead(GridReadEventArgs args)
    {
        // Without an item no query is sent and the grid's args are left unset.
        if (Item is null) return;
        GetBatchNumbersQuery query = new() { ItemCode = Item.Id };
        var data = await Mediator.Send(query);
        BatchNumbers = data;
        // Both sides are upper-cased, so the search "ab" keeps "XAB1"; an empty search keeps every
        // batch.
        ValidBatchNumbers = BatchNumbers
            .Where(f => f.Value.ToUpper().Contains(Search.ToUpper()))
            .ToList();
        // Picks out the row whose value equals the current batch number exactly, case included, so
        // an existing choice shows as selected after each load.
        SelectedBatchNumberDto = ValidBatchNumbers.Where(f => f.Value.Equals(SelectedBatchNumber)).ToList();
        args.Data = ValidBatchNumbers;
        args.Total = ValidBatchNumbers.Count;
    }

    public async Task<bool> IsValid()
    {
        Valid = true;
        // Disabled mode is always valid, and so is any mode other than Required and Default.
        if (BatchNumberMode != BatchNumberMode.Disabled)
        {
            if (BatchNumberMode == BatchNumberMode.Required && string.IsNullOrEmpty(SelectedBatchNumber))
                Valid = false;
            else if (BatchNumberMode == BatchNumberMode.Default)
            {
                // Default mode needs the chosen value to be one of the loaded batches with a
                // positive amount; a batch with Amount 0 fails, and so does an empty selection.
                var selectedBatchNumber = BatchNumbers.FirstOrDefault(f => f.Value.Equals(SelectedBatchNumber));
                if (selectedBatchNumber is null || selectedBatchNumber.Amount <= 0)
                    Valid = false;
            }
        }
        // Re-renders so the component can show the new Valid flag.
        await InvokeAsync(StateHasChanged);
        return Valid;
    }

    public async Task<object?> GetComponentData()
    {
        // Returns the selected value, which is an empty string when nothing is chosen.
        return await Task.FromResult(SelectedBatchNumber);
    }
    private void OnBatchNumberSearch(string query)
    {
        Search = query;
        ValidBatchNumbers = BatchNumbers
            .Where(f =>
                f.Value.ToUpper().Contains(Search.ToUpper()))
            .ToList();

        // Rebind makes the grid call OnRead again, which reloads from the mediator and filters
        // with the new Search; the null-conditional covers a call made before the grid reference
        // is set.
        BatchGrid?.Rebind();
    }

    private void OnSelectionChanged(IEnumerable<BatchDto> selectedBatchNumbers)
    {
        SelectedBatchNumberDto = selectedBatchNumbers;
        // Only the first selected row counts; an empty selection clears the value to an empty
        // string.
        var selectedBatchNumber = selectedBatchNumbers.FirstOrDefault();
        SelectedBatchNumber = selectedBatchNumber?.Value ?? string.Empty;
    }
}
