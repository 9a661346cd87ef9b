using miteRen.Common;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Infrastructure.Client.Services.Invoice;
using miteRen.Presentation.Client.Model.Invoice;
using miteRen.Presentation.Client.Shared.Components.Register;

namespace miteRen.Presentation.Client.Model.Register;

/// <summary>
///     Represents the view model for a cashier view.
/// </summary>
public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    /// <summary>
    ///     Represents a lock object used for synchronizing access to the RegisterInvoice's DocumentItems.
    /// </summary>
#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
    private readonly Lock documentItemsLock = new();
#endif

#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
    public bool IsAdvanceInvoice => HeaderViewModel.IsAdvanceDocument;
#endif

    /// <summary>
    ///     Represents the current POS (Point of Sale) device configuration item.
    /// </summary>
#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
    private PosDeviceConfigurationItem CurrentPosDevice => ParameterLoader.CurrentPOSDevice;
#endif

    /// <summary>
    ///     Gets or sets the view model for the register header.
    /// </summary>
    /// <value>
    ///     The <see cref="RegisterInvoiceHeaderViewModel" /> object representing the view model for the register header.
    /// </value>
#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
    public override RegisterInvoiceHeaderViewModel HeaderViewModel { get; set; } = new();
#endif

    /// <summary>
    /// Recalculation service to prevent race condition of recalculation on multiple invoice item change
    /// </summary>
#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
    public InvoiceRecalculationService InvoiceRecalculationService { get; init; }
#endif

#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
    public IDocumentCalculationService<InvoiceItemDto> InvoiceCalculationService { get; init; }
#endif

#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
    public IssueInvoiceButton IssueInvoiceButton { get; set; }
    public InvoiceLegalPersonDiscountTable InvoiceLegalPersonDiscountTable { get; set; }
#endif

    public async Task<bool> UpdateInvoiceReferenceConnection(InvoiceConnectViewModel data)
    {
        var refYear = 0;
        var refNumber = string.Empty;
        // During a technical correction nothing is sent to the server, and only the local document
        // is updated.
        if (!RegisterStateViewModel.IsTechnicalCorrection)
        {
            var request = new UpdateInvoiceReferenceConnectionCommand
            {
                Id = Document.Id,
                RefInvoiceStorage = data.SaveLocation == (int)RefInvoiceStorage.Device ? RefInvoiceStorage.Device : RefInvoiceStorage.InvoiceBook,
                RefInvoiceBookNumber = data.SaveLocation == (int)RefInvoiceStorage.InvoiceBook ? data.InvoiceNumber : null,
                RefInvoiceBusinessPremiseId = data.BusinessPremiseId,
                RefInvoiceElectroniceDeviceId = data.ElectronicDeviceId,
                RefInvoiceIssueDateTime = data.IssueTime
            };

            // A number that does not parse as an int is dropped, and refNumber stays empty.
            // Parsing also normalises the number, so "007" is stored as "7".
            if (data.SaveLocation == (int)RefInvoiceStorage.Device && int.TryParse(data.InvoiceNumber, out var refInvNum))
            {
                refNumber = refInvNum.ToString();
                request.RefInvoiceNumber = refNumber;
            }

            // When there is no IssueDate, the local document gets year 0 and the request leaves
            // RefInvoiceYear unset.
            if (data.IssueDate.HasValue)
            {
                refYear = data.IssueDate.Value.Year;
                request.RefInvoiceYear = refYear;
            }

            var result = await Mediator.Send(request);
            // A null result is also treated as a failure, and the local document is left unchanged
            // because the exception is thrown first.
            if (result is not { Succeeded: true, Data: true })
                throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateInvoiceReference());
        }
        else
        {
            if (data.SaveLocation == (int)RefInvoiceStorage.Device && int.TryParse(data.InvoiceNumber, out var refInvNum))
                refNumber = refInvNum.ToString();
            if (data.IssueDate.HasValue)
                refYear = data.IssueDate.Value.Year;
        }

        Document.RefInvoiceStorage = data.SaveLocation == (int)RefInvoiceStorage.Device ? RefInvoiceStorage.Device : RefInvoiceStorage.InvoiceBook;
        Document.RefInvoiceYear = refYear;
        Document.RefInvoiceNumber = refNumber;
        Document.RefInvoiceBookNumber = data.SaveLocation == (int)RefInvoiceStorage.InvoiceBook ? data.InvoiceNumber : null;
        Document.RefInvoiceBusinessPremiseId = data.BusinessPremiseId;
        Document.RefInvoiceElectroniceDeviceId = data.ElectronicDeviceId;
        Document.RefInvoiceIssueDateTime = data.IssueTime;

        return true;
    }

    /// <summary>
    ///     Sets the discount for a register invoice item.
    /// </summary>
    /// <param name="item">The register invoice item.</param>
    /// <param name="discount">The discount amount.</param>
    /// <param name="FieldName">The name of the field to update. Default is "DiscountPercent".</param>
    public override async Task SetDiscount(RegisterInvoiceItem item, decimal discount, string FieldName = "DiscountPercent")
    {
        // Items copied from a consignment note cannot have their discount changed here. The
        // cashier sees a message and nothing is updated.
        if (item.ConnectedDocumentType == ItemCopyDocumentType.ConsignmentNote)
        {
            await DialogService.ShowMessageBox(Loc.GetInvoicesConsignmentNote(), Loc.GetInvoicesChangeConsignmentNote());
            return;
        }

        var oldDiscount = item.DiscountPercent;

        item.DiscountPercent = discount;
        // Both sides are rounded to two decimals before they are compared, so 12.004 and 12.0 both
        // count as the pricelist discount of 12.00 and the source stays Pricelist.
        if (item.PricelistItemDiscount.GetValueOrDefault().RoundTo2(MidpointRounding.AwayFromZero) == discount.RoundTo2(MidpointRounding.AwayFromZero))
            item.ItemDiscountSource = (int)ItemPriceSourceEnum.FromPricelist;
        else
            item.ItemDiscountSource = (int)ItemPriceSourceEnum.ManuallyEntered;

        InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
        if (RegisterStateViewModel.IsCompoundEdit && CompoundItem != null)
        {
            // In compound edit, the matching sub-item is found by Id and recalculated on its own
            // so that it stays in step with the edited item.
            var subItem = CompoundItem.SubItems.FirstOrDefault(f => f.Id.Equals(item.Id));
            if (subItem != null)
            {
                subItem.DiscountPercent = discount;
                InvoiceCalculationService.CalculateDocumentItem(subItem, true, ParameterLoader.CompoundItemMode);
            }
        }

        if (!RegisterStateViewModel.IsTechnicalCorrection)
        {
            var request = new UpdateInvoiceItemCommand { InvoiceItemDto = item };

            var result = await Mediator.Send(request);
            if (result is not { Succeeded: true, Data: true })
            {
                // Only DiscountPercent is rolled back. ItemDiscountSource and any compound
                // sub-item keep the values set above.
                item.DiscountPercent = oldDiscount;
                InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);

                throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateDiscount());
            }
        }

        // The recalculation is requested only after the server accepted the item, or after a
        // technical correction, so a rejected discount never flows into the invoice totals.
        await InvoiceRecalculationService.RequestRecalculation(async (token) => await RecalculateAllInvoiceItems(Document, token)); // Recalculate last changes on invoice
        OnDocumentItemChanged?.Invoke(item, this);
        IssueInvoiceButton?.RefreshButtonText();
        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }

    public async Task SetHeadDiscountOnItem(RegisterInvoiceItem item, decimal discount)
    {
        // If the server rejects the change, the head discount is restored and the item
        // recalculated, so the UI does not keep a value the server refused.
        var oldDiscount = item.DiscountPercentHead;
        item.DiscountPercentHead = discount;
        InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);

        if (!RegisterStateViewModel.IsTechnicalCorrection)
        {
            var request = new UpdateInvoiceItemCommand { InvoiceItemDto = item };

            var result = await Mediator.Send(request);
            if (result is not { Succeeded: true, Data: true })
            {
                item.DiscountPercentHead = oldDiscount;
                InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);

                throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateDiscount());
            }
            await UpdateDraftDocument(Document).ConfigureAwait(false);
        }
        else
        {
            await UpdateDraftDocument(Document).ConfigureAwait(false);
        }
    }

#if INVOICE_VM_OTHER_MODEL // written against another item model (UnitPrice, PricelistItemPriceNoVat, BaseUnitPriceListPriceVatInCard, PriceSource, DiscountSource, MaxBGNInvoiceDiscount): none stands in this program; no callers
    public async Task SetDiscountAndPriceOnItem(RegisterInvoiceItem item, decimal price, decimal discount)
    {
        decimal oldDiscount = item.DiscountPercent ?? 0.0m;
        var oldPrice = item.UnitPrice;

        // The source is worked out against the old PricelistItemDiscount, before that field is
        // overwritten with the new discount on the next line.
        item.ItemDiscountSource = discount.RoundTo2(MidpointRounding.AwayFromZero).Equals(item.PricelistItemDiscount.GetValueOrDefault().RoundTo2(MidpointRounding.AwayFromZero)) ? DiscountSource.Pricelist : DiscountSource.Manual;
        item.PricelistItemDiscount = discount;

        // Pricelist wins over DiscountedPricelist when the same rounded price matches both. Any
        // price that matches neither is Manual.
        item.ItemPriceSource = price.RoundTo2(MidpointRounding.AwayFromZero) switch
        {
            { } p when p.Equals(item.PriceTypeNoVat.RoundTo2(MidpointRounding.AwayFromZero)) => PriceSource.Pricelist,
            { } p when p.Equals(item.PricelistItemDiscountedPriceNoVat.GetValueOrDefault().RoundTo2(MidpointRounding.AwayFromZero)) => PriceSource.DiscountedPricelist,
            _ => PriceSource.Manual
        };
        item.PricelistItemPriceNoVat = price;
        // UnitPrice is rebuilt as the net price plus the item's stored VAT amount, for example
        // 10.00 + 2.00 = 12.00. The VAT amount itself is not recalculated here.
        item.UnitPrice = price + item.PricelistItemPriceVatAmount;

        // Works correctly only if BO required discount between 0-10%, otherwise it won't work
        // e.g. Item price 3.30€ with set discount 15% -> BO doesn't record discount correctly -> consequence of error on discount dialog on the website
        if (Currency.Code is "BGN" && discount > 9 && discount <= ParameterLoader.MaxBGNInvoiceDiscount && item.UnitPrice > 0 && item.BaseUnitPriceListPriceVatInCard > 0 &&
            (item.UnitPrice / item.BaseUnitPriceListPriceVatInCard < 0.10m ||
             item.UnitPrice / item.BaseUnitPriceListPriceVatInCard > 0.99m))
            item.DiscountPercent = 10;
        else
            item.DiscountPercent = discount;

        InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
        if (RegisterStateViewModel.IsCompoundEdit && CompoundItem != null)
        {
            var subItem = CompoundItem.SubItems.FirstOrDefault(f => f.Id.Equals(item.Id));
            if (subItem != null)
            {
                // The compound sub-item copies the final DiscountPercent, which can be the clamped
                // 10 rather than the requested discount.
                subItem.DiscountPercent = item.DiscountPercent;
                subItem.ItemDiscountSource = item.ItemDiscountSource;
                subItem.UnitPrice = item.UnitPrice;
                subItem.PricelistItemPriceNoVat = item.PricelistItemPriceNoVat;
                subItem.PricelistItemDiscount = item.PricelistItemDiscount;
                subItem.ItemPriceSource = item.ItemPriceSource;
                InvoiceCalculationService.CalculateDocumentItem(subItem, true, ParameterLoader.CompoundItemMode);
            }
        }

        if (!RegisterStateViewModel.IsTechnicalCorrection)
        {
            var request = new UpdateInvoiceItemCommand { InvoiceItemDto = item };

            var result = await Mediator.Send(request);
            if (result is not { Succeeded: true, Data: true })
            {
                // The rollback restores DiscountPercent and UnitPrice only. The price sources,
                // PricelistItemPriceNoVat and PricelistItemDiscount keep their new values.
                // oldPrice was read from UnitPrice, so it is a gross value.
                item.DiscountPercent = oldDiscount;
                item.UnitPrice = oldPrice;
                InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);

                throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateDiscount());
            }
            else
            {
                await InvoiceRecalculationService.RequestRecalculation(async (token) => await RecalculateAllInvoiceItems(Document, token)); // Recalculate last changes on invoice
                OnDocumentItemChanged?.Invoke(item, this);
                IssueInvoiceButton?.RefreshButtonText();
                await UpdateDraftDocument(Document).ConfigureAwait(false);
            }
        }
        else
        {
            // A technical correction does not call the server and does not request a
            // recalculation. Only the edited item is recalculated.
            OnDocumentItemChanged?.Invoke(item, this);
            IssueInvoiceButton?.RefreshButtonText();
            await UpdateDraftDocument(Document).ConfigureAwait(false);
        }
    }
#endif

    /// <summary>
    /// Removes all invoice items connected to the given work order.
    /// </summary>
    /// <param name="number">The work order number.</param>
    /// <param name="year">The work order year.</param>
    /// <returns>Task.</returns>
    /// <exception cref="UserFriendlyException">Thrown when an item cannot be removed.</exception>
    private async Task RemoveWorkOrder(string number, int year)
    {
        // The list is materialised with ToList so that removing items inside the loop does not
        // change the sequence being enumerated.
        var itemsToRemove = Document.Items.Where(f =>
    f.ConnectedDocumentType == ItemCopyDocumentType.WorkOrder &&
    f.ConnectedDocumentNumber.Equals(number) &&
    f.ConnectedDocumentYear.Equals(year)).ToList();

        // Each item is removed on the server first and then locally. If one removal fails, the
        // exception stops the loop, and items already removed stay removed.
        foreach (var item in itemsToRemove)
        {
            if (!RegisterStateViewModel.IsTechnicalCorrection)
            {
                var request = new RemoveInvoiceItemCommand { InvoiceItemDto = item };

                var result = await Mediator.Send(request);
                if (result is not { Succeeded: true, Data: true })
                    throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateInvoiceItem());
            }

            UpdateDocumentItems(items => items.Remove(item));

            if (RegisterStateViewModel.IsCompoundEdit && CompoundItem != null)
            {
                var subItem = CompoundItem.SubItems.FirstOrDefault(f => f.Id.Equals(item.Id));
                if (subItem != null)
                    CompoundItem.SubItems.Remove(subItem);
            }
        }
        // This assigns the property to itself, because IsAdvanceInvoice returns
        // HeaderViewModel.IsAdvanceDocument.
        HeaderViewModel.IsAdvanceDocument = IsAdvanceInvoice;
        RecalculateAllInvoiceItems();
        IssueInvoiceButton?.RefreshButtonText();
        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }

    public async Task ShowInfoItem(RegisterInvoiceItem item)
    {
        await Task.CompletedTask;
    }

#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel_ItemEdit // repeat: the build takes UpdateItem from RegisterInvoiceViewModel.ItemEdit.cs (base.UpdateItem is abstract)
    public override async Task UpdateItem(RegisterInvoiceItem source, RegisterInvoiceItem dest, bool raiseOnInvoiceItemsChanged = true, CancellationToken cancellationToken = default)
    {
        // The recalculation is queued before the base update runs, so it goes through
        // InvoiceRecalculationService. That service serialises recalculations when several items
        // change at once.
        await InvoiceRecalculationService.RequestRecalculation(cancellationToken, async (cancellationToken) => await RecalculateAllInvoiceItems(Document, cancellationToken));
        await base.UpdateItem(source, dest, raiseOnInvoiceItemsChanged, cancellationToken);
    }
#endif

    public decimal GetInvoiceSummary()
    {
        // Null item values count as 0. The total is rounded to two decimals only after summing.
        return Document.Items.Sum(s => s.Value.GetValueOrDefault()).RoundTo2();
    }

    /// <summary>
    ///     Represents a method that updates the RegisterInvoice.DocumentItems.
    /// </summary>
    private void UpdateDocumentItems(Action<List<InvoiceItemDto>> update)
    {
        using (documentItemsLock.EnterScope())
        {
            // Works on a copy and then swaps the whole list in, so code that reads Document.Items
            // outside the lock always sees either the old list or the new one, never a list that
            // is halfway through changing.
            var documentItems = new List<InvoiceItemDto>(Document.Items);
            update(documentItems);
            Document.Items = documentItems;
        }
    }

    private async Task<int> GetCashierNumberOfDraftInvoices(string currentInvoiceId, string cashierId = null)
    {
        var posDevice = CurrentPosDevice;

        var request = new GetNumberOfDraftInvoicesQuery
        {
            CurrentInvoiceId = currentInvoiceId,
            CashierId = cashierId,
            BusinessPremiseID = posDevice.BusinessPremiseID,
            ElectronicDeviceID = posDevice.ElectronicDeviceID
        };

        var result = await Mediator.Send(request);
        if (result is { Succeeded: true })
            return result.Data;

        return 0;
    }

    public Task<int> GetNumberOfDraftInvoices()
    {
        // An empty Id is turned into null, so a new, unsaved document is not sent as an empty
        // current-invoice filter.
        var currentInvoiceId = string.IsNullOrEmpty(Document?.Id) ? null : Document?.Id;

        return GetCashierNumberOfDraftInvoices(currentInvoiceId, LoginService?.CurrentCashier?.Id);
    }

    /// <summary>
    ///     Get filtered draft invoices depending on cashier
    /// </summary>
    /// <param name="currentInvoiceId"></param>
    /// <param name="cashierId"></param>
    /// <returns></returns>
    private async Task<List<RegisterInvoice>> GetCashierDraftInvoices(string currentInvoiceId, string cashierId = null)
    {
        var posDevice = CurrentPosDevice;

        var request = new GetDraftInvoicesQuery
        {
            CurrentInvoiceId = currentInvoiceId,
            CashierId = cashierId,
            BusinessPremiseID = posDevice.BusinessPremiseID,
            ElectronicDeviceID = posDevice.ElectronicDeviceID
        };

        var result = await Mediator.Send(request).ConfigureAwait(false);
        if (result is { Succeeded: true })
        {
            // A null Data passes this check, because null != 0, and is handed to the mapper.
            if (result.Data?.Count != 0)
                return Mapper.Map<List<RegisterInvoice>>(result.Data);
        }
        return [];
    }

    /// <summary>
    ///     Get filtered draft invoices depending on cashier
    /// </summary>
    /// <returns></returns>
    public override Task<List<RegisterInvoice>> GetDraftDocuments()
    {
        var currentInvoiceId = string.IsNullOrEmpty(Document?.Id) ? null : Document?.Id;

        return GetCashierDraftInvoices(currentInvoiceId, LoginService?.CurrentCashier?.Id);
    }

    /// <summary>
    ///     Get filtered invoices depending on cashier
    /// </summary>
    /// <param name="searchQuery"></param>
    /// <param name="invoiceToQuery"></param>
    /// <returns></returns>
    public Task<List<InvoiceDto>> GetInvoices(string searchQuery, miteRen.Core.Application.Client.Common.SelectedDocumentSearchParam invoiceToQuery = null)
    {
        return GetCashierInvoices(searchQuery, invoiceToQuery, LoginService?.CurrentCashier?.Id);
    }

    public Task<InvoiceListModel> GetInvoicesPaged(string searchQuery, int take, int skip, miteRen.Core.Application.Client.Common.SelectedDocumentSearchParam invoiceToQuery = null, CancellationToken cancellationToken = default)
    {
        return GetPagedInvoices(searchQuery, take, skip, invoiceToQuery, cancellationToken);
    }

    /// <summary>
    ///     Get filtered invoices depending on cashier
    /// </summary>
    /// <param name="searchQuery"></param>
    /// <param name="invoiceToQuery"></param>
    /// <param name="cashierId"></param>
    /// <returns></returns>
    private async Task<List<InvoiceDto>> GetCashierInvoices(string searchQuery, miteRen.Core.Application.Client.Common.SelectedDocumentSearchParam invoiceToQuery = null, string cashierId = null)
    {
        var posDevice = CurrentPosDevice;

        GetInvoicesQuery request = new();
        // An explicit search parameter replaces the current device's premise and device, so
        // invoices from other devices can be queried.
        if (invoiceToQuery is not null)
        {
            request.BusinessPremiseID = invoiceToQuery.BusinessPremiseId;
            request.ElectronicDeviceID = invoiceToQuery.ElectronicDeviceId;
            request.Year = invoiceToQuery.Year;
            request.InvoiceNumber = invoiceToQuery.InvoiceNumber;
            request.Unfiscalized = invoiceToQuery.Unfiscalized;
            request.Unsynchronized = invoiceToQuery.Unsynchronized;
        }
        else
        {
            request.BusinessPremiseID = posDevice.BusinessPremiseID;
            request.ElectronicDeviceID = posDevice.ElectronicDeviceID;
        }
        if (!string.IsNullOrEmpty(cashierId))
        {
            request.CashierId = cashierId;
        }

        var result = await Mediator.Send(request);
        if (result is { Succeeded: true } && result.Data is not null)
        {
            if (!string.IsNullOrEmpty(searchQuery))
            {
                // Input such as "P1-D1-15-2025" is read as premise-device-number-year. Three parts
                // leave out the year. Any other count is treated as a customer-name or number
                // search.
                string[] searchParams = searchQuery.Split("-");
                if (!string.IsNullOrEmpty(searchQuery) && searchParams.Length != 4 && searchParams.Length != 3) // Customer search 
                    result.Data = [.. result.Data.Where(f => (f.CustomerName?.ToUpper().Contains(searchQuery.ToUpper()) ?? false) || f.InvoiceNumber.GetValueOrDefault().ToString().Contains(searchQuery))];

                // When the third part is not an integer, neither filter applies and the unfiltered
                // result is returned.
                if (searchParams.Length is 4 or 3 && int.TryParse(searchParams[2], out int invoiceNumberSearch)) // Invoice serch 
                {
                    if (searchParams.Length is 4 && int.TryParse(searchParams[3], out int yearNumberSearch))
                        result.Data = [.. result.Data.Where(f => f.BusinessPremiseId is not null && f.BusinessPremiseId.Equals(searchParams[0]) && f.ElectronicDeviceId is not null && f.ElectronicDeviceId.Equals(searchParams[1]) && f.InvoiceNumber is not null && f.InvoiceNumber.Value.Equals(invoiceNumberSearch) && f.Year is not null && f.Year.Value.Equals(yearNumberSearch))];
                    else
                        result.Data = [.. result.Data.Where(f => f.BusinessPremiseId is not null && f.BusinessPremiseId.Equals(searchParams[0]) && f.ElectronicDeviceId is not null && f.ElectronicDeviceId.Equals(searchParams[1]) && f.InvoiceNumber is not null && f.InvoiceNumber.Value.Equals(invoiceNumberSearch))];
                }
            }

            return result.Data;
        }
        return [];
    }

    /// <summary>
    /// Get Paged invoices depending on cashier
    /// </summary>
    /// <param name="searchQuery"></param>
    /// <param name="take"></param>
    /// <param name="skip"></param>
    /// <param name="invoiceToQuery"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<InvoiceListModel> GetPagedInvoices(string searchQuery, int take, int skip, miteRen.Core.Application.Client.Common.SelectedDocumentSearchParam invoiceToQuery = null, CancellationToken cancellationToken = default)
    {
        var posDevice = CurrentPosDevice;

        GetPagedInvoicesQuery request = new()
        {
            Take = take,
            Skip = skip,
            SearchQuery = searchQuery
        };

        if (invoiceToQuery is not null)
        {
            request.BusinessPremiseID = invoiceToQuery.BusinessPremiseId;
            request.ElectronicDeviceID = invoiceToQuery.ElectronicDeviceId;
            request.Year = invoiceToQuery.Year;
            request.InvoiceNumber = invoiceToQuery.InvoiceNumber;
            request.Unfiscalized = invoiceToQuery.Unfiscalized;
            request.Unsynchronized = invoiceToQuery.Unsynchronized;
        }
        else
        {
            request.BusinessPremiseID = posDevice.BusinessPremiseID;
            request.ElectronicDeviceID = posDevice.ElectronicDeviceID;
        }

        var result = await Mediator.Send(request, cancellationToken);
        if (result is { Succeeded: true } && result.Data is not null)
            return result.Data;
        return null;
    }

    /// <summary>
    ///     Discards the draft document if it exists.
    /// </summary>
    /// <returns></returns>
    public override async Task<bool> DiscardDraftDocument(string documentId, bool clearComponents = true, bool changeState = true)
    {
        var request = new DiscardDraftInvoiceCommand { Id = documentId };

        var result = await Mediator.Send(request);
        // This returns false when the call fails or the server reports that nothing was discarded.
        if (result is not { Succeeded: true } or { Data: false })
            return false;

        // Only the draft currently shown is cleared, removed from the drafts list and replaced;
        // discarding another draft leaves the current document as it is.
        if (clearComponents && Document.Id.Equals(documentId))
        {
            // The legal-person controls are cleared only when the discarded draft is the one
            // currently shown.
            if (Document.Id.Equals(documentId))
            {
                if (InvoiceLegalPersonDiscountTable != null)
                    InvoiceLegalPersonDiscountTable.Refresh();

                if (LegalPersonSearch != null)
                    LegalPersonSearch.Clear();
            }

            if (RegisterDraftDocuments != null)
                RegisterDraftDocuments.DeleteDraft(Document);

            // The current document is replaced with a new one, and the view is then reinitialised
            // from an empty draft id.
            Document = new();

            await InitializeFromDraftDocument("", false, changeState, false, true);
            return true;

        }
        return true;
    }
}
