/*
 * Lets the user pick a voucher item type and one or more of its serial numbers, then hands them to
 * the host dialog as document lines. On initialisation it loads the voucher item types through
 * MediatR and, once an item is chosen, loads that item's serials, leaving out any already on the
 * document. Typing in the search box narrows the grid. Pressing Enter looks the serial up on the
 * server and raises ConfirmVoucher. Row clicks and checkboxes toggle entries in
 * SelectedSerialNumberDto, which IsValid checks serial by serial and GetComponentData turns into
 * one line per distinct serial. ViewModel.Item, SelectedSerialNumberDto and ValidSerialNumbers are
 * shared state that every handler reads and rewrites.
 */
using System.Reflection.Emit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Model;
using MediatR;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using System.Collections.Concurrent;

namespace miteRen.Presentation.Client.Shared.Components.Register;

/// <summary>
/// IsValid and GetComponentData are the members a host can reach through the two interfaces. TItem
/// only fixes the element type of the view model's line list.
/// </summary>
public class DocumentVoucherDialogContent<TItem> : ComponentBase, IComponentDataProvider,
    IComponentDataValidator where TItem : DocumentItemDto
{
    [Inject]
    private CommonLocalizer Common { get; set; } = default!;

    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

    [Inject] private IMediator Mediator { get; set; } = default!;
    [Inject] private ISDialogService DialogService { get; set; } = default!;


    /// <summary>
    /// Item is the line being built here. Items holds lines already on the document and is used to
    /// hide or reject serials that were already added.
    /// </summary>
    [Parameter]
    public DocumentVoucherAddModel<TItem> ViewModel { get; set; } = new DocumentVoucherAddModel<TItem>();

    /// <summary>
    /// Raised with the whole view model after a server-confirmed search or a manual confirm.
    /// </summary>
    [Parameter]
    public EventCallback<DocumentVoucherAddModel<TItem>> ConfirmVoucher { get; set; }

    [CascadingParameter]
    public SDialogInstance DialogInstance { get; set; }

    private SearchBox? SearchBox { get; set; }

    private STextBox? SearchBoxManual { get; set; }

    private string Search { get; set; } = string.Empty;

    private TelerikGrid<VoucherDto>? SerialGrid { get; set; }

    private STextBox? TextBox { get; set; }

    private SDropDownList<ItemDto, string>? ItemCode { get; set; }

    private TelerikAutoComplete<VoucherDto>? SerialAuto { get; set; }

    private STextBox? SerialNumber { get; set; }

    /// <summary>
    /// Serials returned by the server for the current item, minus those already on the document for
    /// that item code. Searches filter this list.
    /// </summary>
    private List<VoucherDto> SerialNumbers { get; set; } = new List<VoucherDto>();

    /// <summary>
    /// Current selection, compared by ItemCode and Serial through IsSameVoucher. OnSelectionChanged
    /// and SearchSerial replace the list rather than edit it, so the grid receives the new instance
    /// on the next render.
    /// </summary>
    private List<VoucherDto> SelectedSerialNumberDto { get; set; } = new List<VoucherDto>();

    private VoucherDto? Serial { get; set; }

    private bool SearchRunning { get; set; }

    private bool changing { get; set; }

    private bool openened { get; set; }

    private bool Valid { get; set; } = true;

    /// <summary>
    /// Rows the grid shows: the subset of SerialNumbers for the current item, further narrowed by
    /// the last search text.
    /// </summary>
    private List<VoucherDto> ValidSerialNumbers { get; set; } = new List<VoucherDto>();

    /// <summary>
    /// Voucher item types from GetVoucherListQuery. They feed the drop-down and supply VoucherType,
    /// Name and VATRateId when an item is chosen.
    /// </summary>
    private List<ItemDto> Vouchers { get; set; } = new List<ItemDto>();

    /// <summary>
    /// Set to false when LoadSerialNumbers meets NoInternetAccessException. The render then shows
    /// only ConnectionError, and no shown code sets it back to true.
    /// </summary>
    private bool HasConnection { get; set; } = true;

    private string ConnectionError { get; set; } = string.Empty;

    /// <summary>
    /// Both locks are taken with WaitAsync(0), so a second call made while one is running returns
    /// at once instead of waiting. Repeated Enter presses or overlapping searches are dropped, not
    /// queued.
    /// </summary>
    private readonly SemaphoreSlim _confirmLock = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim _searchLock = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Hand-written render tree whose sequence numbers are fixed constants per position, which
    /// Blazor's diffing relies on. Without a connection, only the error text and the styles are
    /// emitted.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (HasConnection)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "SerialContainer");

            builder.OpenComponent<SDropDownList<ItemDto, string>>(2);
            builder.AddComponentParameter(3, "Value", ViewModel.Item.Id);
            builder.AddComponentParameter(4, "Data", Vouchers);
            builder.AddComponentParameter(5, "ValueField", "Id");
            builder.AddComponentParameter(6, "TextField", "Name");
            // A new selection goes through ItemChanged, which clears the current selection and
            // reloads the serial list for the chosen item.
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string selection) => await ItemChanged(selection)));
            builder.AddComponentParameter(8, "ItemHeight", 25m);
            builder.AddComponentParameter(9, "Class", "row-margin");
            builder.AddComponentParameter(10, "Placeholder", Loc.GetInvoicesInvoiceVoucherPlaceholder());
            // Each drop-down entry is shown as "(Id) Name", for example "(V10) Gift card".
            builder.AddComponentParameter(11, "ItemTemplate", (RenderFragment<ItemDto>)(context => itemBuilder =>
            {
                itemBuilder.OpenElement(12, "span");
                itemBuilder.AddContent(13, "(");
                itemBuilder.AddContent(14, context.Id);
                itemBuilder.AddContent(15, ") ");
                itemBuilder.AddContent(16, context.Name);
                itemBuilder.CloseElement();
            }));
            // Reference captures are assigned only after rendering, so ItemCode, SearchBox and
            // SerialGrid are null before the first render and in the error view.
            builder.AddComponentReferenceCapture(17, value => ItemCode = (SDropDownList<ItemDto, string>)value);
            builder.CloseComponent();

            builder.AddMarkupContent(18, "<div class=\"vertical-spacer\"></div>");

            builder.OpenComponent<SearchBox>(19);
            // Each change to the search text, debounced by 1 ms, runs a non-manual search. A
            // confirmed value runs OnValueConfirmed, which reads the stored Search rather than the
            // argument.
            builder.AddComponentParameter(20, "OnValueChanged", EventCallback.Factory.Create<string>(this, OnSerialCodeSearch));
            builder.AddComponentParameter(21, "Placeholder", Loc.GetSerialNumberSearchGrid());
            builder.AddComponentParameter(22, "Id", "serialSearchBox");
            builder.AddComponentParameter(23, "DebounceDelay", 1);
            builder.AddComponentParameter(24, "OnValueConfirmed", EventCallback.Factory.Create<string>(this, OnValueConfirmed));
            builder.AddComponentParameter(25, "Class", "row-margin voucher-search");
            builder.AddComponentReferenceCapture(26, value => SearchBox = (miteRen.Common.UI.Shared.Components.SearchBox)value);
            builder.CloseComponent();

            builder.AddMarkupContent(27, "<div class=\"vertical-spacer\"></div>");

            builder.OpenComponent<TelerikGrid<VoucherDto>>(28);
            builder.AddComponentParameter(29, "Class", "SerialNumberGrid row-margin");
            builder.AddComponentParameter(30, "Data", ValidSerialNumbers);
            // The grid's own selection is switched off. Selection lives in
            // SelectedSerialNumberDto, is changed by row clicks and the checkbox column, and is
            // drawn by OnRowRenderHandler.
            builder.AddComponentParameter(31, "SelectionMode", GridSelectionMode.None);
            builder.AddComponentParameter(32, "PageSize", 8);
            builder.AddComponentParameter(33, "SelectedItems", SelectedSerialNumberDto);
            builder.AddComponentParameter(34, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowClickHandler));
            builder.AddComponentParameter(35, "OnRowRender", (Action<GridRowRenderEventArgs>)OnRowRenderHandler);
            builder.AddComponentParameter(36, "SelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<VoucherDto>>(this, (IEnumerable<VoucherDto> dto) => OnSelectionChanged(dto)));
            builder.AddComponentParameter(37, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(38);
                columns.AddComponentParameter(39, "Width", "50px");
                columns.AddAttribute(40, "Template", (RenderFragment<object>)(voucher => cell =>
                {
                    cell.OpenComponent<TelerikCheckBox<bool>>(41);
                    // The checked state is computed from SelectedSerialNumberDto at each render.
                    // Ticking a box goes through OnCheckboxChanged instead of binding directly.
                    cell.AddComponentParameter(42, "Value", IsSelected(voucher as VoucherDto));
                    cell.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => OnCheckboxChanged(voucher as VoucherDto, value)));
                    cell.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(45);
                columns.AddComponentParameter(46, "Field", "Serial");
                columns.AddComponentParameter(47, "Title", Loc.GetInvoicesInvoiceVoucherSerialNumber());
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(49);
                columns.AddComponentParameter(50, "Field", "Price");
                columns.AddComponentParameter(51, "Title", Loc.GetInvoicesInvoiceVoucherPrice());
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(53);
                columns.AddComponentParameter(54, "Field", "IssueDateTime");
                columns.AddComponentParameter(55, "Title", Loc.GetInvoicesInvoiceVoucherIssueDateTime());
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(57);
                columns.AddComponentParameter(58, "Field", "ValidMonths");
                columns.AddComponentParameter(59, "Title", Loc.GetInvoicesInvoiceVoucherValid());
                columns.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(60, value => SerialGrid = (TelerikGrid<VoucherDto>)value);
            builder.CloseComponent();

            builder.AddMarkupContent(61, "<div class=\"vertical-spacer\"></div>");

            // Shows the serial-number error text while Valid is false.
            if (!Valid)
            {
                builder.OpenElement(62, "span");
                builder.AddAttribute(63, "class", "Error");
                builder.AddContent(64, Loc.GetSerialNumberError());
                builder.CloseElement();
            }

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(65, "b");
            builder.AddAttribute(66, "class", "VoucherError");
            builder.AddContent(67, ConnectionError);
            builder.CloseElement();
        }

        // The style block is emitted in both branches, so the error view is styled as well.
        builder.AddMarkupContent(68, @"<style>
    .VoucherError {
    color: red;
    }

    .Error {
        color: red;
        font-weight: 500;
    }

    .SerialContainer {
        min-height: 500px;
        max-height: 500px;
    }

    .SelectedSerialNumber {
    }

    .SerialNumberGrid {
        min-height: 380px;
        max-height: 380px;
    }

    .SerialNumberLabel {
        margin-bottom: 0px;
    }

    .row-margin {
        margin-top: 5px;
        margin-bottom: 5px;
    }

    .vertical-spacer {
        height: 11px;
    }

    .voucher-search {
        height: 30px;
    }
</style>");
    }

    /// <summary>
    /// Produces one ItemDto per distinct ItemCode and Serial pair in the selection. Each copy takes
    /// every property from ViewModel.Item and then overwrites only SerialNumber. For a selection of
    /// V1/S1, V1/S1 and V1/S2, it returns two lines with serials S1 and S2 that share Item's price
    /// and name. An empty selection gives an empty list.
    /// </summary>
    public async Task<object> GetComponentData()
    {
        var document = new List<ItemDto>();
        var serialsToCopy = SelectedSerialNumberDto
            .DistinctBy(f => new { f.ItemCode, f.Serial });

        foreach (var item in serialsToCopy)
        {
            var itemDoc = new ItemDto();
            itemDoc.CopyPropertiesFrom(ViewModel.Item);
            itemDoc.SerialNumber = item.Serial;

            document.Add(itemDoc);
        }

        // The result is already complete; no asynchronous work is done here.
        return await Task.FromResult(document);
    }

    /// <summary>
    /// Loads the item types first. When exactly one exists it is preselected, and serials are
    /// loaded whenever Item.Id is non-empty, whether a caller set it or it was preselected here.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await LoadItems();

        if (Vouchers.Count() == 1)
            ViewModel.Item.Id = Vouchers.FirstOrDefault()?.Id ?? "";

        if (!string.IsNullOrEmpty(ViewModel.Item.Id))
            await LoadSerialNumbers();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // Focuses the search box 50 ms after the first render. In the error view SearchBox is
            // null, so nothing is focused.
            await Task.Delay(50);
            if (SearchBox != null)
                await SearchBox.SetFocus();
        }
    }

    /// <summary>
    /// Clears the selection and Item.SerialNumber before loading, so the serial query's Serial
    /// filter is empty and lists the new item's serials. It then copies VoucherType, Name and
    /// VATRateId from the matching Vouchers entry; Name and VATRateId fall back to "" when no entry
    /// matches.
    /// </summary>
    private async Task ItemChanged(string SelectedOption)
    {
        ViewModel.Item.Id = SelectedOption;
        SelectedSerialNumberDto.Clear();
        ViewModel.Item.SerialNumber = string.Empty;
        await LoadSerialNumbers();

        ViewModel.Item.Type = "B";
        ViewModel.Item.VoucherType = Vouchers.Where(w => w.Id == ViewModel.Item.Id).Select(s => s.VoucherType).FirstOrDefault();
        ViewModel.Item.Name = Vouchers.Where(w => w.Id == ViewModel.Item.Id).Select(s => s.Name).FirstOrDefault() ?? "";
        ViewModel.Item.VATRateId = Vouchers.Where(w => w.Id == ViewModel.Item.Id).Select(s => s.VATRateId).FirstOrDefault() ?? "";
    }

    /// <summary>
    /// When the query returns null or an empty list, the existing Vouchers are kept unchanged.
    /// </summary>
    private async Task LoadItems()
    {
        GetVoucherListQuery query = new GetVoucherListQuery();
        Common.Models.Result<IList<ItemDto>>? data = await Mediator.Send(query);
        if (data != null && data.Data != null && data.Data.Any())
        {
            Vouchers.Clear();
            Vouchers.AddRange(data.Data);
        }
    }

    /// <summary>
    /// If the manual box has text, a manual search runs first. Validation needs at least one
    /// selected serial. Each serial is then fetched again by the current Item.Id and rejected if it
    /// is missing, has no IssueDateTime, already appears in Items or has a SaleDateTime. The first
    /// failure shows a message, clears the search box and returns false.
    /// </summary>
    public async Task<bool> IsValid()
    {
        if (!string.IsNullOrEmpty(SearchBoxManual?.Value))
        {
            ViewModel.Item.SerialNumber = SearchBoxManual.Value;
            await OnManualValueConfirmed(SearchBoxManual.Value);
        }

        try
        {
            var selectedSerial = SelectedSerialNumberDto.ToList();
            if (selectedSerial.Count == 0)
            {
                await DialogService.ShowMessageBox(Common.GetCommonTextDataValidation(), Loc.GetDialogsAddVoucherSerialNotFound(), Common.GetButtonsbtnOk(),
                dialogOptions: o => o.EnterConfirms = true,
                btnYesSetup: b => b.ButtonType = SDialogButtonType.OK);

                return false;
            }

            foreach (var serial in selectedSerial)
            {
                GetVoucherSerialQuery query = new GetVoucherSerialQuery()
                {
                    ItemCode = ViewModel.Item.Id,
                    Serial = serial.Serial
                };

                // One server round trip per selected serial, made in selection order.
                Common.Models.Result<VoucherDto>? data = await Mediator.Send(query);
                if (data == null || data.Data == null || !data.Data.IssueDateTime.HasValue)
                {
                    await DialogService.ShowMessageBox(Common.GetCommonTextDataValidation(), Loc.GetDialogsAddVoucherSerialNonissued(),
                    Common.GetButtonsbtnOk(),
                    dialogOptions: o => o.EnterConfirms = true,
                    btnYesSetup: b => b.ButtonType = SDialogButtonType.OK);
                    await (SearchBox?.SetValueAsync("") ?? Task.CompletedTask);
                    return false;
                }

                // The check against existing lines matches on serial alone, whatever the item
                // code.
                if (ViewModel.Items.Where(w => w.SerialNumber == serial.Serial).Any() || data.Data.SaleDateTime.HasValue)
                {
                    await DialogService.ShowMessageBox(Common.GetCommonTextDataValidation(), Loc.GetDialogsAddVoucherSerialSold(),
                    Common.GetButtonsbtnOk(),
                    dialogOptions: o => o.EnterConfirms = true,
                    btnYesSetup: b => b.ButtonType = SDialogButtonType.OK);
                    await (SearchBox?.SetValueAsync("") ?? Task.CompletedTask);
                    return false;
                }
            }
        }
        catch (NoInternetAccessException ex)
        {
            await DialogService.ShowMessageBox(Common.GetCommonTextDataValidation(), Loc.GetExceptionAdminConnectionErrror(),
            Common.GetButtonsbtnOk(),
            dialogOptions: o => o.EnterConfirms = true,
            btnYesSetup: b => b.ButtonType = SDialogButtonType.OK);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Queries serials by the current item code and Item.SerialNumber. A null result empties
    /// SerialNumbers but leaves ValidSerialNumbers as it was. A connection failure switches the
    /// component to the error view.
    /// </summary>
    private async Task LoadSerialNumbers()
    {
        try
        {
            GetVoucherSerialListQuery query = new GetVoucherSerialListQuery()
            {
                ItemCode = ViewModel.Item.Id,
                Serial = ViewModel.Item.SerialNumber ?? string.Empty
            };

            Common.Models.Result<IList<VoucherDto>>? data = await Mediator.Send(query);
            if (data != null && data.Data != null)
            {
                // Example: Items holds a V1 line with serial S2 and the server returns S1, S2 and
                // S3 for V1. SerialNumbers becomes S1 and S3.
                SerialNumbers = data.Data
                    .Where(f => !ViewModel.Items.Where(a => a.ItemCode.Equals(ViewModel.Item.Id)).Select(s => s.SerialNumber).ToList().Contains(f.Serial)).ToList();
                ValidSerialNumbers = SerialNumbers.Where(f => f.ItemCode.Equals(ViewModel.Item.Id)).ToList();
            }
            else
            {
                SerialNumbers = new List<VoucherDto>();
            }
        }
        catch (NoInternetAccessException ex)
        {
            HasConnection = false;
            ConnectionError = ex.Message;
        }
    }

    private Task OnSerialCodeSearch(string SearchQuery)
    {
        // Marks the entry as coming from the search box rather than manual input.
        ViewModel.ManualEntry = false;
        return SearchSerial(SearchQuery);
    }

    private void OnSearchChanged(string search)
    {
        Search = search;
    }

    /// <summary>
    /// Does nothing if no search text is stored or a confirm is already running. It waits for any
    /// running search by polling every 100 ms, then looks the serial up on the server by serial
    /// only. If the voucher found belongs to another item, ItemChanged switches to that item,
    /// clearing the selection and reloading serials. ConfirmVoucher is raised only when the result
    /// succeeded and its item code matches a Vouchers entry.
    /// </summary>
    private async Task OnValueConfirmed()
    {
        if (string.IsNullOrEmpty(Search))
            return;

        if (!await _confirmLock.WaitAsync(0))
            return;

        var loader = DialogService.ShowLoader();
        try
        {
            while (SearchRunning)
                await Task.Delay(100);

            // A single remaining grid row is selected automatically. Repeats produced by this and
            // the later add are collapsed by DistinctBy in GetComponentData.
            if (ValidSerialNumbers.Count == 1)
            {
                SelectedSerialNumberDto.Add(ValidSerialNumbers.First());
            }

            GetVoucherSerialQuery query = new GetVoucherSerialQuery()
            {
                Serial = Search,
            };

            Common.Models.Result<VoucherDto>? result = await Mediator.Send(query);

            if (result != null && result.Succeeded)
            {
                if (ViewModel.Item.Id != result.Data?.ItemCode)
                {
                    ViewModel.Item.Id = result.Data?.ItemCode ?? string.Empty;
                    await ItemChanged(result.Data?.ItemCode ?? string.Empty);
                }

                VoucherDto? voucher = result.Data;
                ItemDto? voucherType = Vouchers.Where(f => f.Id.Equals(voucher?.ItemCode)).FirstOrDefault();

                if (voucherType != null)
                {
                    // Properties are first copied from the item type, then serial and price are
                    // taken from the server's voucher.
                    ViewModel.Item.CopyPropertiesFrom(voucherType);
                    ViewModel.Item.SerialNumber = voucher?.Serial;
                    ViewModel.Item.Price = voucher?.Price;
                    

                    await Task.Delay(500);

                    if (voucher != null)
                    {
                        // Adds the looked-up voucher only if an equal ItemCode and Serial pair is
                        // not selected yet.
                        var alreadySelected = SelectedSerialNumberDto.Any(f => f.ItemCode == voucher?.ItemCode && f.Serial == voucher.Serial);
                        if (!alreadySelected)
                        {
                            SelectedSerialNumberDto.Add(voucher);
                        }
                    }

                    await ConfirmVoucher.InvokeAsync(ViewModel);
                }
            }
        }
        finally
        {
            _confirmLock.Release();
            loader.Close();
        }
    }

    /// <summary>
    /// Runs a manual search on the manual box's text and then raises ConfirmVoucher whatever the
    /// search found.
    /// </summary>
    private async Task OnManualValueConfirmed()
    {
        await OnManualValueConfirmed(SearchBoxManual?.Value);
        await ConfirmVoucher.InvokeAsync(ViewModel);
    }

    private Task OnManualValueConfirmed(string SearchQuery)
    {
        // Marks the entry as manual before the shared search runs.
        ViewModel.ManualEntry = true;
        return SearchSerial(SearchQuery);
    }

    /// <summary>
    /// Filters SerialNumbers by ordinal substring match within the current item; an empty query
    /// matches every serial. For serials A100, A101 and B200 with the query "A10", two rows remain
    /// and the selection is reset. With "A101", the single match fills ViewModel.Item from that
    /// serial and its Vouchers entry.
    /// </summary>
    private async Task SearchSerial(string SearchQuery)
    {
        if (!await _searchLock.WaitAsync(0))
            return;

        var loader = DialogService.ShowLoader();
        try
        {
            // OnValueConfirmed polls this flag, so it is cleared before the lock is released.
            SearchRunning = true;
            Search = SearchQuery ?? string.Empty;

            ValidSerialNumbers = SerialNumbers?.Where(f => f.Serial.Contains(Search) && f.ItemCode == ViewModel.Item.Id)?.ToList() ?? new List<VoucherDto>();

            if (ValidSerialNumbers.Count == 1)
            {
                ViewModel.Item.Type = "B";
                ViewModel.Item.Id = ValidSerialNumbers.FirstOrDefault()?.ItemCode ?? string.Empty;
                ViewModel.Item.Price = ValidSerialNumbers.FirstOrDefault()?.Price;
                ViewModel.Item.VoucherType = Vouchers.Where(w => w.Id == ViewModel.Item.Id).Select(s => s.VoucherType).FirstOrDefault();
                ViewModel.Item.Name = Vouchers.Where(w => w.Id == ViewModel.Item.Id).Select(s => s.Name).FirstOrDefault() ?? "";
                ViewModel.Item.VATRateId = Vouchers.Where(w => w.Id == ViewModel.Item.Id).Select(s => s.VATRateId).FirstOrDefault() ?? "";
                ViewModel.Item.SerialNumber = ValidSerialNumbers.FirstOrDefault()?.Serial;
            }
            else
            {
                // With zero or several matches a new empty selection is set, and the grid is
                // rebound so its rows and checkboxes reflect it.
                SelectedSerialNumberDto = new List<VoucherDto>();
                SerialGrid?.Rebind();
            }

            SearchRunning = false;
        }
        finally
        {
            loader.Close();
            _searchLock.Release();
        }
    }

    /// <summary>
    /// Replaces the selection, then refreshes ViewModel.Item from the Vouchers entry of the current
    /// item. When the selection is non-empty, Item takes the serial and price of its first entry.
    /// If no Vouchers entry matches, Item is left untouched.
    /// </summary>
    private void OnSelectionChanged(IEnumerable<VoucherDto> selectedSerialNumbers)
    {
        VoucherDto? serialToAdd = selectedSerialNumbers.FirstOrDefault();
        SelectedSerialNumberDto = selectedSerialNumbers.ToList();
         


        var x = Vouchers.Where(w => w.Id == ViewModel.Item.Id).FirstOrDefault();
        if (ViewModel.Item != null && x != null)
        {
            ViewModel.Item.CopyPropertiesFrom(x);
            if (serialToAdd != null)
            {
                ViewModel.Item.CopyPropertiesFrom(x);
                ViewModel.Item.SerialNumber = serialToAdd.Serial;
                ViewModel.Item.Type = "B";
                ViewModel.Item.Price = serialToAdd?.Price;
            }
        }
    }

    /// <summary>
    /// A row click toggles that voucher: it is removed if an equal one is selected and added
    /// otherwise. Clicks on non-voucher rows are ignored.
    /// </summary>
    private void OnRowClickHandler(GridRowClickEventArgs args)
    {
        if (args.Item is not VoucherDto voucher)
        {
            return;
        }

        var currentSelection = SelectedSerialNumberDto.ToList();
        var existing = currentSelection.FirstOrDefault(selected => IsSameVoucher(selected, voucher));

        if (existing != null)
        {
            currentSelection.Remove(existing);
        }
        else
        {
            currentSelection.Add(voucher);
        }

        OnSelectionChanged(currentSelection);
    }

    /// <summary>
    /// Sets membership explicitly, so repeating the same checked value changes nothing. Either way
    /// the whole list passes through OnSelectionChanged, which also refreshes ViewModel.Item.
    /// </summary>
    private void OnCheckboxChanged(VoucherDto? item, bool isChecked)
    {
        if (item == null)
        {
            return;
        }

        var currentSelection = SelectedSerialNumberDto.ToList();
        var existing = currentSelection.FirstOrDefault(selected => IsSameVoucher(selected, item));

        if (isChecked)
        {
            if (existing == null)
            {
                currentSelection.Add(item);
            }
        }
        else if (existing != null)
        {
            currentSelection.Remove(existing);
        }

        OnSelectionChanged(currentSelection);
    }

    private bool IsSelected(VoucherDto? item)
    {
        return item != null && SelectedSerialNumberDto.Any(selected => IsSameVoucher(selected, item));
    }

    /// <summary>
    /// Adds the selected-row classes so chosen serials stand out while the grid's own selection is
    /// off.
    /// </summary>
    private void OnRowRenderHandler(GridRowRenderEventArgs args)
    {
        if (args.Item is VoucherDto voucher && IsSelected(voucher))
        {
            args.Class = "row-selected k-selected";
            return;
        }
    }

    /// <summary>
    /// Ordinal, case-sensitive comparison of ItemCode and Serial. A null on either side never
    /// counts as equal.
    /// </summary>
    private static bool IsSameVoucher(VoucherDto? first, VoucherDto? second)
    {
        return first != null
               && second != null
               && string.Equals(first.ItemCode, second.ItemCode, StringComparison.Ordinal)
               && string.Equals(first.Serial, second.Serial, StringComparison.Ordinal);
    }
}
