using System.Text.Json;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Shared.Components.Register;
using Invoice = miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice,
        RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>,
        Core.Application.Client.Features.Document.Services.IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
	public bool SyncRunning { get; set; }
    public bool FailFiscalization { get; set; }
#endif

#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
    private CommonParamModel CommonParameters { get; }
    private Common.Models.PosDeviceConfiguration.PosDeviceConfigurationItem CurrentPosDevice { get; }
    public override RegisterInvoiceHeaderViewModel HeaderViewModel { get; set; }
    public Core.Application.Client.Services.IFiscalizationService FiscalService { get; init; }
    public Core.Application.Client.Services.IPaymentMethodService PaymentMethod { get; init; }
    public Core.Application.Client.Features.Invoice.Services.IInvoiceService InvoiceService { get; init; }
    public Core.Application.Client.Services.PosTerminal.IPosTerminalService TerminalService { get; init; }
    public Presentation.Client.Services.Dialog.IDialogProxyService DialogProxyService { get; init; }
    public Core.Application.Client.Services.IFURSNumberStatusProvider FURSNumberStatusProvider { get; init; }
    public override RegisterHeader<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel> RegisterHeader { get; set; }
#endif

    public async Task ExecuteVoidInvoice(string invoiceToVoidId, List<string> partialInvoiceItems,
        LegalPersonSearchDto newLegalPerson, Action<miteRen.Common.DTOs.Document.Invoice.InvoiceDto> OnVoidFinished,
        Action OnVoidStarted, Action OnVoidOnPOS, Action OnVoidCancelled)
    {
        var posDeviceId = CurrentPosDevice;

        var invoiceToVoid = await Mediator.Send(new GetInvoiceQuery() { Id = invoiceToVoidId});
        if (invoiceToVoid == null || !invoiceToVoid.Succeeded || invoiceToVoid.Data == null)
        {
            throw new Common.UserFriendlyException(invoiceToVoid?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotFindInvoice());
        }
        // The deep copy via a JSON round trip keeps the issued invoice's original state;
        // invoiceToVoid.Data is then reused and overwritten as the corrective document, so the
        // reference and the later item count checks must use this copy.
        var originalInvoice = JsonSerializer.Deserialize<miteRen.Common.DTOs.Document.Invoice.InvoiceDto>(JsonSerializer.SerializeToUtf8Bytes(invoiceToVoid.Data)) ?? throw new Exception("Failed to deserialize original invoice");

        // The corrective invoice starts with no terminal logs and no register numbering, so none
        // of the issued invoice's terminal or register data carries over to the new document.
        invoiceToVoid.Data.PosTerminalLogs = new List<miteRen.Common.DTOs.Document.Invoice.InvoicePosTerminalLogDto>();
        invoiceToVoid.Data.SIXPaymentsPosTerminalLogs = new List<miteRen.Common.DTOs.Document.Invoice.InvoiceSIXPaymentsPosTerminalLogDto>();
        invoiceToVoid.Data.MonriPosTerminalLogs = new List<miteRen.Common.DTOs.Document.Invoice.InvoiceMonriPosTerminalLogDto>();
        invoiceToVoid.Data.LannezoPosTerminalLogs = new List<miteRen.Common.DTOs.Document.Invoice.InvoiceLannezoPosTerminalLogDto>();
        invoiceToVoid.Data.RegisterId = string.Empty;
        invoiceToVoid.Data.RegisterNumber = string.Empty;
        invoiceToVoid.Data.RegisterSynced = null;
        invoiceToVoid.Data.RegisterSyncRequired = false;
        invoiceToVoid.Data.RegisterTempNumber = string.Empty;
        invoiceToVoid.Data.RegisterValue = 0;
        invoiceToVoid.Data.RegisterYear = 0;

        // The current draft is cleared first because InitializeFromDto replaces Document; the flag
        // is true only when a draft exists and has no items.
        await DeleteExistingDraftInvoice(Document != null && !Document.Items.Any());

        SetDocumentDtoLegalPerson(invoiceToVoid.Data, newLegalPerson);
        // A null or empty selection voids every item; otherwise only items whose Id is listed are
        // kept.
        if (partialInvoiceItems != null && partialInvoiceItems.Any())
        {
            invoiceToVoid.Data.Items = invoiceToVoid.Data.Items.Where(f => partialInvoiceItems.Contains(f.Id)).ToList();
        }
        if (invoiceToVoid.Data != null)
        {
            await InitializeNewInvoiceHeader(invoiceToVoid.Data);

            invoiceToVoid.Data.DocumentStatus = DocumentStatus.Draft; // To be able to edit the document
            InitializeFromDto(invoiceToVoid.Data, true);
        }
        // The reference points to the untouched copy, so the link uses the issued invoice's own
        // identity, not the new Id given by InitializeNewInvoiceHeader.
        SetDtoInvoiceReference(originalInvoice, Document!,
                    InvoiceVoidStatus.Voiding, RefInvoiceStorage.Device, invoiceBookNumber: null);

        Document!.EOR = string.Empty;
        Document.ZOI = string.Empty;
        Document.VATConfirmationStatus = FiscalizationState.FullFiscalization;

        // The reason dialog runs before OnVoidStarted; a null result means the user cancelled,
        // which leads to the branch that resets the document.
        var change = await PosDialogService.GetChangeReasonDialog("S", true);

        OnVoidStarted.Invoke();
        // In Slovenia the payment change on the issued invoice is reverted only when the user
        // gave a change reason.
        if (Country == Country.Slovenia && change != null)
        {
            var result = await Mediator.Send(new RevertPaymentChangeCommand { InvoiceId = originalInvoice.Id });
        }
        if (change != null)
        {
            var result = await Mediator.Send(new NewInvoiceCommand() { Invoice = Document });
            if (result == null || !result.Succeeded || !result.Data)
            {
                throw new miteRen.Common.UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotCreateInvoice());
            }
            await RefreshPaymentInfoAndInvoiceHeader();

            if (Document != null && originalInvoice != null)
            {
                // Equal counts mean every item was kept. Voucher lines priced under 0.1 are left
                // out of the count, so with 5 lines of which one is a 0.05 voucher, 4 kept items
                // count as a full void.
                if (Document.Items.Count == originalInvoice.Items.Where(f => f.VoucherType == Common.Enumerations.VoucherType.None || (f.VoucherType != Common.Enumerations.VoucherType.None && f.Price >= 0.1m)).Count())
                {
                    var voidScope = TerminalService.VoidScope;
                    bool isVoidFromLastPosTerminalInvoice = false;
                    if (voidScope != PosTerminalVoidScope.None)
                    {
                        var lastPosTerminalInvoice = await Mediator.Send(new GetLastInvoiceWithPOSTerminalPaymentQuery());
                        isVoidFromLastPosTerminalInvoice = lastPosTerminalInvoice?.Succeeded == true
                            && lastPosTerminalInvoice.Data != null
                            && originalInvoice.GetFURSNumber(Country).Equals(lastPosTerminalInvoice.Data.GetFURSNumber(Country));
                    }
                    // The terminal void scope decides whether a card refund is allowed, and some
                    // scopes allow it only when this invoice is the last one paid on the terminal.
                    bool isFullVoid = PosTerminalVoidScopeExtensions.Allows(voidScope, isVoidFromLastPosTerminalInvoice);
                    
                    // A terminal refund is tried only when exactly one payment is non-manual; with
                    // two card payments, or none, the void is always handled as a partial void.
                    if (isFullVoid && originalInvoice.Payments.Where(f => f.AutoPayments != AutoPaymentType.MANUAL).Count() == 1)
                    {
                        // A true result means the terminal refund handled the whole void, so
                        // nothing more is done here.
                        if (await OnPOSVoid(originalInvoice, Document, change, isVoidFromLastPosTerminalInvoice))
                        {
                            return;
                        }

                        // When the terminal refund did not finish the void, the user chooses
                        // between a full void and a partial void.
                        if (await DialogProxyService.ShowYesNoMessageBox(Loc.GetInvoicesFullVoidTitle(), Loc.GetInvoicesPOSPaymentVoidPrompt()) == true)
                        {
                            await OnFullVoid(originalInvoice, change);
                            return;
                        }
                        else
                        {
                            await OnPartialVoid(originalInvoice, change);
                            return;
                        }
                    }
                    else
                    {
                        await OnPartialVoid(originalInvoice, change);
                        return;
                    }
                }
            }
            // Reached when not every item is voided, or when Document or the copy is null; the new
            // invoice has been created but no void path is taken.
            OnVoidFinished.Invoke(null);
        } else
        {
            SyncRunning = false;
            await InitializeNewDocument(true);
            OnVoidFinished.Invoke(null);
        }
    }

    public async Task ExecuteVoidRemoteInvoice(miteRen.Common.DTOs.Document.Invoice.InvoiceDto invoiceToVoid, LegalPersonSearchDto newLegalPerson, Action<miteRen.Common.DTOs.Document.Invoice.InvoiceDto> OnVoidFinished, Action OnVoidStarted)
    {
        // Every copied payment is multiplied by -1, so a payment of 12.50 becomes -12.50 on the
        // corrective invoice.
        decimal amount = -1;
        var posDeviceId = CurrentPosDevice;

        miteRen.Common.DTOs.Document.Invoice.InvoiceDto? originalInvoice = JsonSerializer.Deserialize<miteRen.Common.DTOs.Document.Invoice.InvoiceDto>(JsonSerializer.SerializeToUtf8Bytes(invoiceToVoid));

        // The extra true argument asks DeleteExistingDraftInvoice for its other mode, unlike the
        // local void path.
        await DeleteExistingDraftInvoice(Document != null && !Document.Items.Any(), true);

        SetDocumentDtoLegalPerson(invoiceToVoid, newLegalPerson);
        await InitializeNewInvoiceHeader(invoiceToVoid);
        InitializeFromDto(invoiceToVoid, true);
        SetDtoInvoiceReference(originalInvoice, Document!,
                    InvoiceVoidStatus.Voiding, RefInvoiceStorage.Device, invoiceBookNumber: null);

        Document!.EOR = string.Empty;
        Document.ZOI = string.Empty;

        var result = await Mediator.Send(new NewInvoiceCommand() { Invoice = Document });
        if (result == null || !result.Succeeded || !result.Data)
        {
            throw new miteRen.Common.UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotCreateInvoice());
        }
        await RefreshPaymentInfoAndInvoiceHeader();
        
        if (Document != null && originalInvoice != null)
        {    

            if (Document.Items.Count == originalInvoice.Items.Where(f => f.VoucherType == Common.Enumerations.VoucherType.None || (f.VoucherType != Common.Enumerations.VoucherType.None && f.Price >= 0.1m)).Count())
            {
                // Payments are filled in only when the void covers every item, each under a new Id
                // so it does not collide with the original payment row.
                foreach (var p in originalInvoice.Payments)
                {
                    if (p != null)
                    {
                        p.Id = GuidHelper.GetUUID();
                        p.Amount = p.Amount * amount;
                        var invoicePayment = Mapper.Map<RegisterInvoicePayment>(p);
                        CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(invoicePayment.PaymentMethod, out var paymentMethod);
                        invoicePayment.PaymentMethodObj = paymentMethod;
                        PaymentSummaryModel.AddRow(invoicePayment);
                        PaymentMethodsModel.Rows.Add(invoicePayment);
                    }
                }
            }
        }


        // SyncRunning guards against overlapping saves. Every early return after it is set resets
        // it, except the return after the caller is told "finished" while another run is active.
        if (SyncRunning)
        {
            OnVoidFinished.Invoke(null);
            return;
        }

        SyncRunning = true;

        try
        {
            // Vouchers are checked before the reason dialog, so a failed check never asks for a
            // reason.
            if (!await CheckVouchersBeforeSale())
            {
                SyncRunning = false;
                OnVoidFinished.Invoke(null);
                return;
            }

            var change = await PosDialogService.GetChangeReasonDialog("S", true);

            if (change != null)
            {
                await SaveInvoice(Document!, change);
            } else
            {
                SyncRunning = false;
                await InitializeNewDocument(true);
                OnVoidFinished.Invoke(null);
                return;
            }

            // A null result means the invoice was not confirmed, so it is not fiscalized or sent.
            var invoice = await ConfirmCurrentInvoice();

            if (invoice == null)
            {
                SyncRunning = false;
                OnVoidFinished.Invoke(null);
                return;
            }

            // The EOR and ZOI are copied to the returned invoice only if they were stored; a
            // fiscalization failure still lets the invoice be sent and the flow finish.
            var fiscalRes = await FiscalService.FiscalizeInvoice(invoice, FailFiscalization, false);
            if (fiscalRes != null)
            {
                var eorRes = await UpdateEOR(invoice.Id!, fiscalRes.EOR!, fiscalRes.ZOI!,false);
                if (eorRes == true)
                {
                    invoice.EOR = fiscalRes.EOR;
                    invoice.ZOI = fiscalRes.ZOI;
                }
            }
            SendInvoiceToServer();
            await RefreshUnsynchronizedInvoicesAsync();
            await InitializeNewDocument(true);
            SyncRunning = false;
            OnVoidFinished.Invoke(invoice);
        }
        catch
        {
            SyncRunning = false;
            throw;
        }
    }

    private async Task InitializeNewInvoiceHeader(miteRen.Common.DTOs.Document.Invoice.InvoiceDto invoiceDto)
    {
        var posDeviceId = CurrentPosDevice;

        // A new Id and the next number, which also counts drafts, make this a new invoice in the
        // current year on this device and premises, separate from the one it was copied from.
        invoiceDto.Id = GuidHelper.GetUUID();
        invoiceDto.DocumentStatus = DocumentStatus.Draft;
        invoiceDto.SynchronizationStatus = SynchronizationStatus.FullSync;
        invoiceDto.IssueDateTime = DateTime.Now;
        invoiceDto.Year = DateTime.Now.Year;
        invoiceDto.BusinessPremiseId = CurrentPosDevice.BusinessPremiseID;
        invoiceDto.ElectronicDeviceId = CurrentPosDevice.ElectronicDeviceID;
        invoiceDto.InvoiceNumber = await GetNextInvoiceNumber(true).ConfigureAwait(false);
        invoiceDto.InternalInvoiceNumber = string.Empty;
        invoiceDto.CashierId = LoginService?.CurrentCashier?.Id ?? string.Empty;
        invoiceDto.PosTerminalSlip = string.Empty;
        invoiceDto.FiscalizationSequence = 0;
        invoiceDto.ZOI = string.Empty;
        invoiceDto.EOR = string.Empty;
        invoiceDto.VATConfirmationStatus = FiscalizationState.FullFiscalization;
    }

    private async Task RefreshPaymentInfoAndInvoiceHeader()
    {
        PaymentSummaryModel = new RegisterInvoiceSummaryViewModel();
        PaymentMethodsModel = new RegisterPaymentMethodsViewModel();

        // An override set on the document wins over the invoice service's own full-void check.
        var overrideIsFullVoid = Document.IsFullVoidOverride ?? await InvoiceService.IsFullVoid(Document).ConfigureAwait(false);
        HeaderViewModel = new RegisterInvoiceHeaderViewModel(
            Loc: Loc,
            invoice: Document,
            overrideIsFullVoid: overrideIsFullVoid,
            compoundItem: CompoundItem, fursNumberStatus: FURSNumberStatusProvider, posContext: PosContext, parameterLoader:ParameterLoader)
        {
            CashierName = LoginService?.CurrentCashier?.Name ?? string.Empty
        };
    }

    public async Task<miteRen.Common.DTOs.Document.Invoice.InvoiceDto?> ConfirmCurrentInvoice()
    {
		// An empty invoice is rejected before anything is saved or sent to the terminal.
		if (Document.Items.Count == 0)
			throw new InvoiceException(Loc.GetExceptionInvoiceEmpty());

		try
        {
            // The terminal slip is stored before finishing, so it is kept even if
            // FinishInvoiceCommand fails.
            if (!string.IsNullOrEmpty(Document.TerminalSlip))
            {
                Document.PosTerminalSlip = Document.TerminalSlip;
                await InvoiceService.UpdateInvoiceTerminalData(Document);
            }

            var payments = PaymentSummaryModel.GetAsInvoicePaymentDtos();

			// A nonzero total with no payments is only logged, not blocked.
			if (payments.Count == 0 && Document.TotalPayment != 0)
			{
                Logger.AddToLog("Invoice finish", $"No payments for invoice {Document.GetFURSNumber(CommonParameters.Country)}", LogType.Warning);
			}

			var result = await Mediator.Send(new FinishInvoiceCommand()
			{
				Id = Document.Id,
				InvoiceNumber = null,
				Payments = payments,
				CompoundMode = CommonParameters.CompoundItemMode,
			});

			// A finish that succeeds without an invoice (the invoice was already issued, e.g. by a
			// second Enter while the first finish prints) comes back as null: not confirmed.
			if (result == null || !result.Succeeded)
            {
                // Any failure, including this one, is caught below and wrapped again, so the
                // caller sees only the outer message.
                throw new Common.UserFriendlyException(result?.ErrorLines ?? Loc.GetExceptionErrorSavingInvoice(), result?.ErrorLines ?? string.Empty);
            }
            Document.Payments = payments;
            result.Data?.PosTerminalMerchantSlip = Document.PosTerminalMerchantSlip;
            await (RegisterHeader?.Refresh() ?? Task.CompletedTask);

            await UpdateDraftDocument(Document).ConfigureAwait(false);
            return result.Data;
        }
        catch (Exception ex)
        {
            throw new Common.UserFriendlyException(ex.Message, "Napaka pri potrditvi računa (temp) <br />" + ex.Message);
        }
    }

    public async Task<miteRen.Common.DTOs.Document.Invoice.InvoiceDto?> CorrectInvoice(Dictionary<PaymentMethodDto, miteRen.Common.DTOs.Document.Invoice.InvoicePaymentDto> payments,
        IssuedInvoiceChangeModel change)
    {
        try
        {
            if (!string.IsNullOrEmpty(Document.TerminalSlip))
            {
                Document.PosTerminalSlip = Document.TerminalSlip;
                await InvoiceService.UpdateInvoiceTerminalData(Document);
            }

            
            var result = await Mediator.Send(new CorrectInvoiceCommand()
            {
                Invoice = Document,
                Payments = payments,
                Change = change,
                CompoundMode = ParameterLoader.CompoundItemMode
            });

            if (result == null || !result.Succeeded || result.Data == null)
            {
                throw new Common.UserFriendlyException(result?.ErrorLines ?? Loc.GetExceptionErrorSavingInvoice(), result?.ErrorLines ?? string.Empty);
            }
            // Items are recalculated from the corrected invoice that was returned, not from the
            // document sent in.
            await RecalculateAllInvoiceItems(result.Data, CancellationToken.None);
            await (RegisterHeader?.Refresh() ?? Task.CompletedTask);
            return result.Data;
        }
        catch (Exception ex)
        {
            throw new Common.UserFriendlyException(ex.Message, "Napaka pri potrditvi računa (temp)");
        }
    }

    public Task<bool> UpdateCloseCustomerOrderType(miteRen.Common.DTOs.Document.Invoice.InvoiceDto invoice)
    {
        return InvoiceService.UpdateInvoiceCloseCustomerOrderType(invoice);
    }

    /// <summary>
    /// A failed or empty number query falls back to 1, which restarts numbering at 1.
    /// </summary>
    public async Task<int> GetNextInvoiceNumber(bool includeDraft = false)
    {
        var posDeviceId = CurrentPosDevice;

        var res = await Mediator.Send(new GetInvoiceNumberQuery()
        {
            Year = DateTime.Now.Year,
            BusinessPremiseID = CurrentPosDevice.BusinessPremiseID,
            ElectronicDeviceID = CurrentPosDevice.ElectronicDeviceID,
            IncludeDraft = includeDraft,
        });

        return res is not null
            && res.Succeeded
            && res.Data is not null
            && res.Data is not null
            ? res.Data.NextInvoiceNumber
            : 1;
    }


	public override Task AddSelectedItemRequest(Common.DTOs.ItemDto item, Common.DTOs.ItemEANDto? EAN = null)
	{
		return AddSelectedItemRequest(item, EAN, null, false);

	}

	/// <summary>
	/// Picker selections may ask for item details, depending on PromptForItemSelectionDetails;
	/// direct adds never ask.
	/// </summary>
	public override Task AddPickerSelectedItemRequest(Common.DTOs.ItemDto item)
	{
		return AddSelectedItemRequest(item, null, null, PromptForItemSelectionDetails);
	}

    // The void paths ExecuteVoidInvoice takes once the corrective invoice exists. Each books the
    // issued invoice's payments reversed and issues the corrective invoice (Document).
    private async Task<bool> OnPOSVoid(miteRen.Common.DTOs.Document.Invoice.InvoiceDto originalInvoice, RegisterInvoice newInvoice, IssuedInvoiceChangeModel change, bool isLastTransaction)
    {
        // A false result leaves the choice between a full and a partial void to the caller.
        var posPayment = originalInvoice.Payments.FirstOrDefault(f => f.AutoPayments != AutoPaymentType.MANUAL);
        if (posPayment is null || !TerminalService.SupportsVoid)
            return false;

        var voided = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        await TerminalService.VoidTransaction(newInvoice.Id, posPayment, isLastTransaction,
            response => voided.TrySetResult(response.Success), () => voided.TrySetResult(false));
        if (!await voided.Task)
            return false;

        // The card is refunded on the terminal; the manual payments go back in cash.
        await IssueVoidInvoice(originalInvoice, change, manualToCash: true);
        return true;
    }

    private Task OnFullVoid(miteRen.Common.DTOs.Document.Invoice.InvoiceDto originalInvoice, IssuedInvoiceChangeModel change)
        => IssueVoidInvoice(originalInvoice, change, manualToCash: false);

    private Task OnPartialVoid(miteRen.Common.DTOs.Document.Invoice.InvoiceDto originalInvoice, IssuedInvoiceChangeModel change)
        => IssueVoidInvoice(originalInvoice, change, manualToCash: true);

    private async Task IssueVoidInvoice(miteRen.Common.DTOs.Document.Invoice.InvoiceDto originalInvoice, IssuedInvoiceChangeModel change, bool manualToCash)
    {
        // Each payment is returned negated on its own method, or, for manual payments with
        // manualToCash, on the cash method; payments on the same method are summed.
        var cashId = CodeTableCacheService.PaymentMethods.Where(f => f.IsCash).Select(f => f.Id).FirstOrDefault() ?? string.Empty;
        var payments = new Dictionary<PaymentMethodDto, miteRen.Common.DTOs.Document.Invoice.InvoicePaymentDto>();
        foreach (var payment in originalInvoice.Payments)
        {
            var methodId = manualToCash && payment.AutoPayments == AutoPaymentType.MANUAL ? cashId : payment.PaymentMethod;
            if (!CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(methodId, out var method))
                continue;
            if (payments.TryGetValue(method, out var row))
                row.Amount -= payment.Amount;
            else
                payments[method] = new RegisterInvoicePayment { Id = GuidHelper.GetUUID(), InvoiceId = Document.Id, PaymentMethod = methodId, PaymentMethodObj = method, Amount = -payment.Amount, AutoPayments = payment.AutoPayments };
        }

        // The storno carries them before it is saved (the change and its reason are stored per
        // payment) and in the payment summary the finish issues it with.
        foreach (RegisterInvoicePayment row in payments.Values)
        {
            Document.Payments.Add(row);
            PaymentSummaryModel.AddRow(row);
        }
        await SaveInvoice(Document, change);
        // Once the storno is issued, the original reads voided.
        if (await FinishInvoiceAndPrint(payments))
        {
            originalInvoice.VoidStatus = InvoiceVoidStatus.Voided;
            await InvoiceService.UpdateInvoiceRef(originalInvoice);
        }
    }
}
