/*
 * Sets up a dialog for choosing source documents whose items are copied. On initialization it
 * turns localized enum values into selectable document types. Outside view-only mode it removes
 * the types that the common parameters disable and settles the starting DocumentType before
 * calling LoadData. Searching filters the in-memory Documents list through GetDisplayedDocuments,
 * and each new search clears the current selection and rebinds the grid.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Services;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Core.Application.Client.Features.Invoice.DTOs;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Model.Register;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components;
using MediatR;
using Telerik.DataSource;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class ItemCopyDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject] ICommonParametersLoader? paramLoader { get; set; }
    [Inject] ISDialogService? dialogService { get; set; }
    [Inject] IParameterService? parameterService { get; set; }
    [Inject] EnumLocalizer enumLoc { get; set; }
    [Inject] CommonLocalizer commonLoc { get; set; }
    [Inject] ClientLocalizer loc { get; set; }
    [Inject] IMapper Mapper { get; set; }

    [Inject] IMediator Mediator { get; set; }

    [Parameter]
    public bool ShowDocumentTypeSelector { get; set; } = true;

    [Parameter]
    public string Currency { get; set; } = string.Empty;

    [Parameter]
    public List<ConnectedDocumentDto>? UsedDocuments { get; set; } = [];

    private async Task OnDoubleClick(GridRowClickEventArgs args)
    {
        // The pattern match lets only rows bound to an ItemCopyDocumentDto raise
        // OnDocumentDoubleClick; any other row item is ignored.
        if (args is { Item: ItemCopyDocumentDto documentDto })
        {
            await this.OnDocumentDoubleClick.InvokeAsync(documentDto);
        }
    }

    private void OnSearch(string Query)
    {
        // Items to copy must be cleared
        DocumentsToCopy.Clear();
        SearchQuery = Query;
        // DocumentGrid can still be null before the grid has rendered, and then no rebind happens.
        DocumentGrid?.Rebind();
    }

    private IEnumerable<ItemCopyDocumentDto> GetDisplayedDocuments()
    {
        IEnumerable<ItemCopyDocumentDto> source = Documents;

        // A blank or whitespace-only query applies no filter, so every document is returned,
        // sorted by year.
        if (!string.IsNullOrWhiteSpace(SearchQuery))
        {
            // The query is trimmed, so " 42 " matches "42". Every comparison ignores case, and the
            // date and year are matched against their default ToString text.
            var parsedQuery = SearchQuery.Trim();
            source = source.Where(document =>
                document.DocumentCustomerAddress.Contains(parsedQuery, StringComparison.OrdinalIgnoreCase)
                || document.DocumentCustomerVAT.Contains(parsedQuery, StringComparison.OrdinalIgnoreCase)
                || document.DocumentCustomerName.Contains(parsedQuery, StringComparison.OrdinalIgnoreCase)
                || document.DocumentNumber.Contains(parsedQuery, StringComparison.OrdinalIgnoreCase)
                || (document.DocumentDate is { } docDate && docDate.ToString().Contains(parsedQuery, StringComparison.OrdinalIgnoreCase))
                || (document.DocumentYear is { } docYear && docYear.ToString().Contains(parsedQuery, StringComparison.OrdinalIgnoreCase)));
        }

        // With nullable years, documents that have no year sort last.
        return source.OrderByDescending(f => f.DocumentYear);
    }

    private static string FormatDocumentNumber(ItemCopyDocumentDto document)
    {
        // For example, number "15" with year Y is shown as "15.Y", and a document with no year
        // shows just "15".
        return document.DocumentYear is { } year
            ? $"{document.DocumentNumber}.{year}"
            : document.DocumentNumber;
    }

    private static string FormatDocumentDate(ItemCopyDocumentDto document)
    {
        return document.DocumentDate?.ToShortDateString() ?? "-";
    }

    private static string ValueOrDash(string? value)
    {
        return string.IsNullOrWhiteSpace(value) ? "-" : value;
    }
    /// <summary>
    /// Holds the type list shown in the selector: built from DocumentTypesEnum and then filtered by
    /// the common parameters.
    /// </summary>
    List<ItemCopyDocumentTypeDto> DocumentTypes { get; set; } = [];

    Dictionary<ItemCopyDocumentType, string> DocumentTypesEnum { get; set; } = [];

    public ItemCopyDocumentType DocumentType { get; set; } = ItemCopyDocumentType.ProformaInvoice;
    bool IsOk { get; set; } = true;

    /// <summary>
    /// The current selection. OnSearch empties it so that no selected row is hidden by a new
    /// filter.
    /// </summary>
    List<ItemCopyDocumentDto> DocumentsToCopy { get; set; } = new();

    public List<ItemCopyDocumentDto> Documents { get; set; } = [];

    bool HasConnection { get; set; } = true;

    string ConnectionError { get; set; } = string.Empty;

    string SearchQuery { get; set; } = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // A null localizer result becomes an empty dictionary, so the null check below always
        // passes.
        this.DocumentTypesEnum = this.enumLoc.GetLocalizedEnum<ItemCopyDocumentType>() ?? [];

        if (this.DocumentTypesEnum is not null)
        {
            foreach (KeyValuePair<ItemCopyDocumentType, string> item in DocumentTypesEnum)
            {
                this.DocumentTypes.Add(new ItemCopyDocumentTypeDto { DocumentType = item.Key, Name = item.Value });
            }
        }

        // In view-only mode every localized type stays in the list and DocumentType keeps its
        // current value.
        if (!this.ViewOnlyMode)
        {
            // If no common parameters are loaded, a new default model is used instead.
            CommonParamModel commParams = this.paramLoader!.CommonParameters ?? new();

            if (!commParams.CopyFromProformaInvoice)
            {
                this.DocumentTypes.Remove(this.DocumentTypes.Where(w => w.DocumentType == ItemCopyDocumentType.ProformaInvoice).First());
            }
            if (!commParams.CopyFromCustomerOrder)
            {
                this.DocumentTypes.Remove(this.DocumentTypes.Where(w => w.DocumentType == ItemCopyDocumentType.CustomerOrder).First());
            }
            if (!commParams.CopyFromDeliveryNote)
            {
                this.DocumentTypes.Remove(this.DocumentTypes.Where(w => w.DocumentType == ItemCopyDocumentType.DeliveryNote).First());
            }
            if (!commParams.CopyFromWorkOrder)
            {
                this.DocumentTypes.Remove(this.DocumentTypes.Where(w => w.DocumentType == ItemCopyDocumentType.WorkOrder).First());
            }
            if (!commParams.CopyFromConsigmentNote)
            {
                this.DocumentTypes.Remove(this.DocumentTypes.Where(w => w.DocumentType == ItemCopyDocumentType.ConsignmentNote).First());
            }

            // The initial type is only used if it survived the filtering above. This stops the
            // selector from starting on a disabled type.
            if (this.InitialDocumentType is not null && this.DocumentTypes.Any(item => item.DocumentType == this.InitialDocumentType.Value))
            {
                this.DocumentType = this.InitialDocumentType.Value;
            }
            else
            {
                // Get indication
                GetItemCopyDocumentTypeQuery itemCopyDocumentTypeQuery = new GetItemCopyDocumentTypeQuery();
                Result<ItemCopyDocumentType?>? result = await Mediator.Send(itemCopyDocumentTypeQuery);
                // Falls back in order: the type returned by the query, then the first remaining
                // type, then ProformaInvoice when the list is empty.
                this.DocumentType = result?.Data ?? DocumentTypes.FirstOrDefault()?.DocumentType ?? ItemCopyDocumentType.ProformaInvoice;
            }
        }

        // Runs last in both modes, after DocumentType has been settled.
        await LoadData();
    }
}
