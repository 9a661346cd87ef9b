using System.Text.Json;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Device.Common;
using miteRen.Device.Common.Interfaces;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Helpers;
using miteRen.Presentation.Client.Shared.Components.Print;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    public void SetDtoInvoiceReference(InvoiceDto referenceInvoice, InvoiceDto destInvoice, InvoiceVoidStatus destVoidStatus = InvoiceVoidStatus.Voiding, RefInvoiceStorage storage = RefInvoiceStorage.Device, string? invoiceBookNumber = null)
    {
        destInvoice.VoidStatus = destVoidStatus;
        destInvoice.RefInvoiceStorage = storage;
        destInvoice.RefInvoiceYear = referenceInvoice.Year;
        // A missing invoice number is stored as "0".
        destInvoice.RefInvoiceNumber = referenceInvoice.InvoiceNumber.GetValueOrDefault().ToString();
        destInvoice.RefInvoiceBookNumber = invoiceBookNumber;
        destInvoice.RefInvoiceBusinessPremiseId = referenceInvoice.BusinessPremiseId;
        destInvoice.RefInvoiceElectroniceDeviceId = referenceInvoice.ElectronicDeviceId;
        destInvoice.RefInvoiceIssueDateTime = referenceInvoice.IssueDateTime;
        // Advance items (type "V" or the wholesale advance item code) with a negative price are
        // tied back to the original invoice by its internal number and year.
        foreach (var item in destInvoice.Items.Where(w => w.Type == "V" || w.ItemCode == (ParameterLoader.CommonParameters?.WholesaleAdvanceItemCode ?? string.Empty)))
        {
            if (item.Price < 0)
            {
                item.AdvanceNumber = referenceInvoice.InternalInvoiceNumber;
                item.AdvanceYear = referenceInvoice.Year;
            }
        }
    }

    public async Task<bool> InitializeVoidInvoice(string invoiceToVoidId, List<string> partialInvoiceItems, LegalPersonSearchDto? newLegalPerson)
    {
        int cfg = -1;
        var currentPosDevice = CurrentPosDevice;
        // Supervisor approval comes before any draft is deleted or data is loaded. A refusal
        // leaves the current document untouched.
        if (!await PosDialogService.AuthorizeSupervisorForVoid()) return false;
        var getInvoiceQuery = new GetInvoiceQuery() { Id = invoiceToVoidId };
        var result = await Mediator.Send(getInvoiceQuery);
        if (result is null || !result.Succeeded || result.Data is null)
        {
            throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotFindInvoice());
        }
        // Ne smem referencirati isti objekat InvoiceDto, prave se novi records
        var originalInvoice = JsonSerializer.Deserialize<InvoiceDto>(JsonSerializer.SerializeToUtf8Bytes(result.Data));
        // Clears the current draft before the void document replaces it. The flag is true only
        // when a document exists with no items.
        await DeleteExistingDraftInvoice(Document is not null && !Document.Items.Any());
        SetDocumentDtoLegalPerson(result.Data, newLegalPerson);
        if (partialInvoiceItems is not null && partialInvoiceItems.Any())
        {
            // Keeps only the selected lines. An empty or null selection voids the whole invoice.
            result.Data.Items = result.Data.Items.Where(f => partialInvoiceItems.Contains(f.Id)).ToList();
        }
        await InitializeNewInvoiceHeader(result.Data);
        InitializeFromDto(result.Data, true);
        SetDtoInvoiceReference(originalInvoice, Document, InvoiceVoidStatus.Voiding, RefInvoiceStorage.Device, null);
        // Set to false for a partial void and left null for a full void.
        Document!.IsFullVoidOverride = partialInvoiceItems is not null && partialInvoiceItems.Any() ? false : null;
        var newInvoiceCommand = new NewInvoiceCommand { Invoice = Document };
        // The void document is saved before payments are added, so a save failure throws with no
        // reversed payments in the models.
        var newInvoice = await Mediator.Send(newInvoiceCommand);
        if (newInvoice is null || !newInvoice.Succeeded || !newInvoice.Data)
        {
            throw new UserFriendlyException(newInvoice?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotCreateInvoice());
        }
        await RefreshPaymentInfoAndInvoiceHeader();
        // Payments are reversed only when every item was voided. Equal counts mean a full void. A
        // partial void leaves payment entry to the user.
        if (Document is not null && originalInvoice is not null && Document.Items.Count == originalInvoice.Items.Count)
        {
            foreach (var pay in originalInvoice.Payments)
            {
                if (pay is not null)
                {
                    // A fresh id keeps the reversing payment from sharing a key with the payment
                    // it cancels.
                    pay.Id = GuidHelper.GetUUID();
                    // cfg is -1, so each copied payment reverses the original; for example, 25.00
                    // cash becomes -25.00 cash.
                    pay.Amount = pay.Amount * cfg;
                    var insPay = Mapper.Map<RegisterInvoicePayment>(pay);
                    insPay.PaymentMethodObj = await PaymentMethod.GetItem(insPay.PaymentMethod);
                    PaymentSummaryModel.AddRow(insPay);
                    PaymentMethodsModel.Rows.Add(insPay);
                }
            }
        }
        await ExecuteInvoiceInitialized(RegisterInvoiceState.InvoiceInitialized);
        return true;
    }

    public async Task<bool> InitializeRemoteVoidInvoice(InvoiceDto invoiceToVoid, List<string> partialInvoiceItems, LegalPersonSearchDto? newLegalPerson)
    {
        int cfg = -1;
        var currentPosDevice = CurrentPosDevice;
        if (!await PosDialogService.AuthorizeSupervisorForVoid()) return false;
        // Ne smem referencirati isti objekat InvoiceDto, prave se novi records
        var originalInvoice = JsonSerializer.Deserialize<InvoiceDto>(JsonSerializer.SerializeToUtf8Bytes(invoiceToVoid));
        await DeleteExistingDraftInvoice(Document is not null && !Document.Items.Any());
        SetDocumentDtoLegalPerson(invoiceToVoid, newLegalPerson);
        if (partialInvoiceItems is not null && partialInvoiceItems.Any())
        {
            invoiceToVoid.Items = invoiceToVoid.Items.Where(f => partialInvoiceItems.Contains(f.Id)).ToList();
        }
        await InitializeNewInvoiceHeader(invoiceToVoid);
        InitializeFromDto(invoiceToVoid, true);
        SetDtoInvoiceReference(originalInvoice, Document, InvoiceVoidStatus.Voiding, RefInvoiceStorage.Device);
        Document!.IsFullVoidOverride = partialInvoiceItems is not null && partialInvoiceItems.Any() ? false : null;
        var newInvoiceCommand = new NewInvoiceCommand { Invoice = Document };
        var newInvoice = await Mediator.Send(newInvoiceCommand);
        if (newInvoice is null || !newInvoice.Succeeded || !newInvoice.Data)
        {
            throw new UserFriendlyException(newInvoice?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotCreateInvoice());
        }
        await RefreshPaymentInfoAndInvoiceHeader();
        if (Document is not null && originalInvoice is not null && Document.Items.Count == originalInvoice.Items.Count)
        {
            foreach (var pay in originalInvoice.Payments)
            {
                if (pay is not null)
                {
                    pay.Id = GuidHelper.GetUUID();
                    pay.Amount = pay.Amount * cfg;
                    var insPay = Mapper.Map<RegisterInvoicePayment>(pay);
                    // Remote voids take the payment method from the cache. If it is not there,
                    // PaymentMethodObj stays unset.
                    if (CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(insPay.PaymentMethod, out var pmDto))
                    {
                        insPay.PaymentMethodObj = pmDto;
                    }
                    PaymentSummaryModel.AddRow(insPay);
                    PaymentMethodsModel.Rows.Add(insPay);
                }
            }
        }
        await ExecuteInvoiceInitialized(RegisterInvoiceState.InvoiceInitialized);
        return true;
    }

    public async Task FullVoidInvoice()
    {
        // Returns quietly when the register state carries no invoice parameter.
        if (InvoiceStateParameters?.TryGetValue("Invoice", out var allParam) != true) return;
        if (allParam is not InvoiceDto invoice) return;
        await FullVoidInvoice(invoice, null);
    }

    public bool CanFullVoidInvoice(InvoiceDto invoice)
    {
        if (invoice is null) return false;
        // OnlyToday compares the issue date with the local date. A missing issue date becomes
        // DateTime.MinValue and fails. Any unknown permission value denies the void.
        return CommonParameters.InvoiceVoidPermission switch
        {
            InvoiceVoidPermission.AllowedToday => DateOnly.FromDateTime(invoice.IssueDateTime.GetValueOrDefault()) == DateOnly.FromDateTime(DateTime.Today),
            InvoiceVoidPermission.Allowed => true,
            _ => false
        };
    }

    public async Task<bool> FullVoidInvoice(InvoiceDto selectedInvoice, LegalPersonSearchDto? selectedPartner, Action onVoidStarted = null, Action onVoidOnPOS = null, Action? onVoidCancelled = null)
    {
        // Reentrancy guard so a second click cannot start a parallel void. The finally block
        // always clears it.
        if (FullVoidInvoiceInProgress) return false;
        FullVoidInvoiceInProgress = true;
        try
        {
            if (!CanFullVoidInvoice(selectedInvoice))
            {
                await DialogProxyService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetInvoicesVoidForbidden());
                return false;
            }
            var invoiceToVoid = selectedInvoice;
            // Local invoices are reloaded so the void works on stored data. Remote ones are used
            // as passed in.
            if (selectedInvoice.InvoiceSource == InvoiceSource.Local)
            {
                var query = await Mediator.Send(new GetInvoiceQuery() { Id = selectedInvoice.Id });
                invoiceToVoid = query?.Data;
            }
            if (invoiceToVoid is null)
            {
                await DialogProxyService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetExceptionCannotFindInvoice());
                return false;
            }
            // Any void status other than None blocks a second void.
            if (invoiceToVoid.VoidStatus != InvoiceVoidStatus.NotVoided)
            {
                await DialogProxyService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetInvoicesAlreadyVoided());
                return false;
            }
            var response = await DialogProxyService.ShowYesNoMessageBox(
                                    Loc.GetInvoicesFullVoidTitle(),
                                    new MarkupString(Loc.GetInvoicesFullVoidPrompt(invoiceToVoid.GetFURSNumber(Country))),
                                    dialogOptions: (options) =>
                                    {
                                        options.Width = "375px";
                                        options.MaxWidth = "375px";
                                        options.MinWidth = "375px";
                                    }
            );
            if (response != true) return false;
            // Supervisor approval is asked only after the user confirms.
            if (!await PosDialogService.AuthorizeSupervisorForVoid()) return false;
            // RunContinuationsAsynchronously stops the code awaiting this task from running inline
            // inside the void callback.
            var voidFinished = new TaskCompletionSource<InvoiceDto?>(TaskCreationOptions.RunContinuationsAsynchronously);
            var voidFinishedCallbackStarted = false;
            Task voidCancellationTask = Task.CompletedTask;
            try
            {
                if (invoiceToVoid.InvoiceSource == InvoiceSource.Local)
                {
                    await ExecuteVoidInvoice(invoiceToVoid.Id!, null, selectedPartner, (voided) =>
                    {
                        voidFinishedCallbackStarted = true;
                        voidFinished.TrySetResult(voided);
                        // Runs through the DB resilience policy. It is only started here and
                        // awaited after the try block.
#if INVOICE_VM_OTHER_MODEL // written against another model (DbOperationHelper.DbResilience, CashDrawerDocuments operation sequences): none stands in this program
                        voidCancellationTask = DbOperationHelper.DbResilience.ExecuteAsync(async (cancel) => await CashDrawerDocuments.CancelOperationSequence(Invoice.Document.PosDocuments.RegisterInvoice.OperationsSequenceType, invoiceToVoid.Id!)).AsTask();
#endif
                    }, onVoidStarted ?? (() => { }), onVoidOnPOS ?? (() => { }), () =>
                    {
                        voidFinishedCallbackStarted = true;
                        voidFinished.TrySetResult(null);
                        onVoidCancelled?.Invoke();
                    });
                }
                else
                {
                    await ExecuteVoidRemoteInvoice(invoiceToVoid, selectedPartner, (voided) =>
                    {
                        voidFinishedCallbackStarted = true;
                        voidFinished.TrySetResult(voided);
#if INVOICE_VM_OTHER_MODEL // written against another model (DbOperationHelper.DbResilience, CashDrawerDocuments operation sequences): none stands in this program
                        voidCancellationTask = DbOperationHelper.DbResilience.ExecuteAsync(async (cancel) => await CashDrawerDocuments.CancelOperationSequence(Invoice.Document.PosDocuments.RegisterInvoice.OperationsSequenceType, invoiceToVoid.Id!)).AsTask();
#endif
                    }, onVoidStarted ?? (() => { }));
                }
            }
            catch (InvoiceException)
            {
            }
            finally
            {
                // If no callback ran, for example because an InvoiceException was swallowed,
                // complete the task with null. Otherwise the await below would never finish.
                if (voidFinishedCallbackStarted is false)
                {
                    voidFinished.TrySetResult(null);
                }
            }
            // The operation sequence cancellation started in the success callback must finish
            // before the voided invoice is delivered.
            await voidCancellationTask;
            var deliverVoidInvoice = await voidFinished.Task;
            // Null means the void was cancelled or failed, so nothing is delivered.
            if (deliverVoidInvoice is null) return false;
            await DeliverVoidInvoice(deliverVoidInvoice);
            if (ScreenLayoutService.Mode is ScreenMode.Portrait)
            {
                await GoToState(RegisterPortraitState.InvoiceVoid);
            }
            return true;
        }
        finally
        {
            FullVoidInvoiceInProgress = false;
        }
    }

    // Output of a delivered void invoice: printed only when asked for; a finished print syncs the
    // invoices, a failed one tells the user, as the copy print does.
    private async Task ExecutePrintingVoidInvoice(InvoiceDto invoice, bool print)
    {
        if (print && PrintContainer is not null)
            await PrintContainer.Print(invoice, () => SetPrintAdditionalData(invoice), () => AdditionalVoid(invoice));
    }

    private Task SetPrintAdditionalData(InvoiceDto invoice)
    {
        SyncInvoices();
        return Task.CompletedTask;
    }

    private Task AdditionalVoid(InvoiceDto invoice)
        => DialogProxyService.ShowMessageBox(Loc.GetInvoicesPrintError(), Loc.GetInvoicesPrintErrorMessage());

    private async Task DeliverVoidInvoice(InvoiceDto invoice)
    {
        // Delivery errors are swallowed, so the void still counts as done and FullVoidInvoice
        // returns true.
        try
        {
            var outputType = await SelectInvoiceOutput();
            if (outputType is InvoiceOutputType.None)
            {
                // Even with no output chosen, the void invoice still goes through
                // ExecutePrintingVoidInvoice with false before syncing.
                await ExecutePrintingVoidInvoice(invoice, false);
                SyncInvoices();
                return;
            }
            // E-mail is tried only for Pdf output. If sending fails, it falls back to printing
            // when a print container exists.
            var success = outputType is InvoiceOutputType.PDF && await TrySendIssuedInvoiceByEmail(invoice);
            if (success)
            {
                SyncInvoices();
                return;
            }
            else if (PrintContainer is not null)
            {
                await PrintContainer.Print(invoice, () => SetPrintAdditionalData(invoice), () => AdditionalVoid(invoice));
            }
        }
        catch { }
    }
}
