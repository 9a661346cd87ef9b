/*
 * Rebuilds register invoices from stored invoice DTOs and works with issued invoices through
 * Mediator commands and services: discarding drafts, storing EOR/ZOI values, refiscalizing,
 * counting, syncing, loading FURS logs, saving changes and printing. GetFromDto is the core
 * conversion. Other members reuse it: InitializeFromDto and SetLastPrintedInvoice call it, and a
 * voiding copy of an invoice is built by negating its item quantities or prices.
 * SetLastPrintedInvoice starts a two-second timer that ClearLastPrintedInvoice must wait out
 * before it hides the finished-invoice panel. SyncInvoices shares SynchronizationWrapper's
 * IsRunning and Repeat flags with the SyncInvoices(string) overload, so a start requested during a
 * sync is queued rather than run in parallel.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Features.FURS.Queries;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using miteRen.Common.Models.PosDeviceConfiguration;
using Microsoft.Maui.Dispatching;
using miteRen.Core.Domain.Client.Enums;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>,
    IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    /// <summary>
    /// Succeeds only when a response comes back, reports success and its Data is true; a null or
    /// false Data counts as failure.
    /// </summary>
    public async Task<bool> DiscardAllDrafts()
    {
        DiscardDraftInvoiceCommand command = new DiscardDraftInvoiceCommand() { DiscardAll = true };

        Result<bool> response = await Mediator.Send<Result<bool>>(command);

        return response != null && response.Succeeded && response.Data == true;
    }

    /// <summary>
    /// A null DTO leaves the current Document as it is, instead of replacing it with an empty
    /// invoice.
    /// </summary>
    public void InitializeFromDto(InvoiceDto? invoice, bool voidingInvoice = false)
    {
        if (invoice != null)
        {
            Document = GetFromDto(invoice, voidingInvoice);
        }
    }

    /// <summary>
    /// A null DTO still gives a new empty RegisterInvoice, which then passes through the customer
    /// and technical-correction steps at the end.
    /// </summary>
    public RegisterInvoice GetFromDto(InvoiceDto? invoice, bool voidingInvoice = false)
    {
        RegisterInvoice invoiceToReturn = new RegisterInvoice();

        if (invoice != null)
        {
            invoiceToReturn = Mapper.Map<RegisterInvoice>(invoice);

            // The mapped collections are emptied so that the loops below refill items and payments
            // with their own adjusted entries, and so a voiding copy keeps no payments or print
            // copies.
            invoiceToReturn.Items.Clear();
            invoiceToReturn.Payments.Clear();
            invoiceToReturn.PrintCopies.Clear();
            invoiceToReturn.FURSLogs.Clear();

            // Sort items by consecutive number descending
            foreach (var item in invoice.Items
                .Where(f =>
                {
                    // When voiding, items with no voucher type are kept, and voucher items are
                    // kept only when their price is not negative; a voucher item priced -5 is
                    // dropped. Without voiding, every item is kept.
                    if (voidingInvoice)
                    {
                        if (voidingInvoice == true && (f.VoucherType != VoucherType.None && f.Price >= 0) || (f.VoucherType == VoucherType.None))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    }

                    return true;
                })
                .OrderByDescending(o => o.ConsecutiveNr))
            {
                var newInvoiceItem = Mapper.Map<RegisterInvoiceItem>(item);
                newInvoiceItem.InvoiceId = invoice.Id;

                // Outside Standard compound mode, the parent's price and value fields become sums
                // over its sub-items; sub-items with Price 2.00 and 3.50 give a parent Price of
                // 5.50. Quantity is not summed.
                if (newInvoiceItem.SubItems.Any() && CommonParameters.CompoundItemMode != CompoundItemMode.Standard)
                {
                    newInvoiceItem.ItemPrice = newInvoiceItem.SubItems.Sum(s => s.ItemPrice);

                    newInvoiceItem.Price = newInvoiceItem.SubItems.Sum(s => s.Price);

                    newInvoiceItem.PriceWithoutVAT = newInvoiceItem.SubItems.Sum(s => s.PriceWithoutVAT);

                    newInvoiceItem.BasePrice = newInvoiceItem.SubItems.Sum(s => s.BasePrice);

                    newInvoiceItem.BasePriceWithoutVAT = newInvoiceItem.SubItems.Sum(s => s.BasePriceWithoutVAT);

                    newInvoiceItem.DefaultPrice = newInvoiceItem.SubItems.Sum(s => s.DefaultPrice);

                    newInvoiceItem.Value = newInvoiceItem.SubItems.Sum(s => s.Value);

                    newInvoiceItem.ValueWithoutVAT = newInvoiceItem.SubItems.Sum(s => s.ValueWithoutVAT);

                    newInvoiceItem.BaseValue = newInvoiceItem.SubItems.Sum(s => s.BaseValue);

                    newInvoiceItem.BaseValueWithoutVAT = newInvoiceItem.SubItems.Sum(s => s.BaseValueWithoutVAT);
                }


                // Items of type "V" and the wholesale advance item are voided by negating their
                // prices rather than their quantity, so Price 10 with quantity 1 becomes -10 with
                // quantity 1. The continue skips the quantity negation below, so the sign flips
                // only once.
                if (voidingInvoice == true)
                {
                    if (item.Type == "V" || item.ItemCode == CommonParameters.WholesaleAdvanceItemCode)
                    {
                        // Each voiding line gets a new Id so it does not share an identity with
                        // the original line.
                        newInvoiceItem.Id = GuidHelper.GetUUID();

                        newInvoiceItem.Price = newInvoiceItem.Price * -1;
                        newInvoiceItem.ItemPrice = newInvoiceItem.ItemPrice * -1;
                        newInvoiceItem.BasePrice = newInvoiceItem.BasePrice * -1;
                        newInvoiceItem.BasePriceWithoutVAT = newInvoiceItem.BasePriceWithoutVAT * -1;
                        newInvoiceItem.PriceWithoutVAT = newInvoiceItem.PriceWithoutVAT * -1;

                        InvoiceCalculationService.CalculateDocumentItem(newInvoiceItem, true, ParameterLoader.CompoundItemMode);

                        invoiceToReturn.Items.Add(newInvoiceItem);

                        continue;
                    }

                }

                // All other items are voided by negating the quantity and keeping the prices;
                // quantity 2 becomes -2. The price and discount sources are set to manually
                // entered before CalculateDocumentItem runs, so the recalculation sees them.
                if (voidingInvoice == true)
                {
                    newInvoiceItem.Id = GuidHelper.GetUUID();
                    newInvoiceItem.Quantity = newInvoiceItem.Quantity * -1;

                    newInvoiceItem.ItemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;
                    newInvoiceItem.ItemDiscountSource = (int)ItemPriceSourceEnum.ManuallyEntered;

                    InvoiceCalculationService.CalculateDocumentItem(newInvoiceItem, true, ParameterLoader.CompoundItemMode);

                }

                invoiceToReturn.Items.Add(newInvoiceItem);
            }

            // Payments are copied only for a normal copy. Each one is linked to the invoice and,
            // when its method is in the cached dictionary, given the method object; otherwise that
            // object is left as mapped.
            if (!voidingInvoice)
            {
                // PAYMENTS
                foreach (var payment in invoice.Payments)
                {
                    RegisterInvoicePayment invoicePayment = Mapper.Map<RegisterInvoicePayment>(payment);
                    invoicePayment.InvoiceId = invoice.Id;

                    if (CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(invoicePayment.PaymentMethod, out var paymentObj))
                    {
                        invoicePayment.PaymentMethodObj = paymentObj;
                    }

                    invoiceToReturn.Payments.Add(invoicePayment);
                }
            }

            if (!voidingInvoice)
            {
                // Set print copies
                invoiceToReturn.PrintCopies = invoice.PrintCopies;
            }


        }

        // The legal person is mapped from the invoice itself, and only when a customer id is
        // present.
        if (!string.IsNullOrEmpty(invoiceToReturn.CustomerId))
        {
            invoiceToReturn.LegalPerson = Mapper.Map<LegalPersonDto>(invoiceToReturn);
        }

        // During a technical correction every item, voided or not, is marked with manually entered
        // price and discount sources.
        if (RegisterStateViewModel.IsTechnicalCorrection)
        {
            foreach (var item in invoiceToReturn.Items)
            {
                item.ItemDiscountSource = (int)ItemPriceSourceEnum.ManuallyEntered;
                item.ItemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;
            }
        }

        return invoiceToReturn;
    }

    /// <summary>
    /// The change shown is the sum of the tendered payment amounts minus the invoice's TotalPayment
    /// after RoundTo2. Payments of 20 and 5 against a TotalPayment of 23.50 give 1.50. With no
    /// payments dictionary the sum is null, so ReturnAmount is null as well.
    /// </summary>
    public void SetLastPrintedInvoice(InvoiceDto invoice, Dictionary<PaymentMethodDto, InvoicePaymentDto>? payments = null, bool showInfoPanel = true)
    {
        var returnAmount = payments?.Sum(payment => payment.Value.Amount);

        // The customer display is notified first, with the tendered sum, before the panel state
        // and LastFinishedDocument are set.
        CustomerDisplayInvoiceCompleted?.Invoke(invoice, returnAmount);

        // This timer sets the shortest time the panel stays visible; ClearLastPrintedInvoice waits
        // on it.
        LastPrintedInvoiceTimeoutTask = Task.Delay(2000);

        ShowLastFinishedDocumentPanel = showInfoPanel;

        LastFinishedDocument = GetFromDto(invoice);

        LastFinishedDocument.ReturnAmount = returnAmount - invoice.TotalPayment.RoundTo2().GetValueOrDefault();

    }

    /// <summary>
    /// If the timer is still running, this waits for it and returns false without clearing
    /// anything, so the caller has to call again. Otherwise it hides the panel, asks the
    /// ready-to-edit navigation to rerender, and returns from PrintingInvoice to ReadyToEdit, a
    /// state change it makes only from PrintingInvoice. It then re-enables the menu, raises
    /// OnLastInvoiceOk and returns true.
    /// </summary>
    public async Task<bool> ClearLastPrintedInvoice()
    {
        if (!LastPrintedInvoiceTimeoutTask.IsCompleted)
        {
            await LastPrintedInvoiceTimeoutTask;
            return false;
        }

        ShowLastFinishedDocumentPanel = false;

        if (RegisterNavigationContainer != null && RegisterNavigationContainer.RegisterNavigationReadyToEditState != null)
        {
            RegisterNavigationContainer.RegisterNavigationReadyToEditState.ShouldRerender = true;
        }

        if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.PrintingInvoice)
        {
            RegisterStateViewModel.SetState(RegisterInvoiceState.ReadyToEdit);
        }

        HeaderViewModel.SetMenuItemsEnabled();

        OnLastInvoiceOk?.Invoke(this, new EventArgs());

        return true;
    }

    /// <summary>
    /// Stores the EOR and ZOI for one invoice. It uses the same success rule as DiscardAllDrafts.
    /// </summary>
    public async Task<bool> UpdateEOR(string invoiceId, string EOR, string ZOI = "", bool requiresSync = false)
    {
        UpdateInvoiceEORCommand command = new UpdateInvoiceEORCommand { Id = invoiceId, EOR = EOR, ZOI = ZOI, RequiresSync = requiresSync };

        Result<bool> response = await Mediator.Send<Result<bool>>(command);

        return response != null && response.Succeeded && response.Data == true;
    }

    /// <summary>
    /// A null invoice clears the query. A missing invoice number or year becomes 0 in the search
    /// parameters.
    /// </summary>
    public void SetInvoiceToQuery(RegisterInvoice? invoice)
    {
        if (invoice == null)
        {
            InvoiceToQuery = null;
            return;
        }

        InvoiceToQuery = new SelectedDocumentSearchParam
        {
            BusinessPremiseId = invoice.BusinessPremiseId,
            ElectronicDeviceId = invoice.ElectronicDeviceId,
            InvoiceNumber = invoice.InvoiceNumber.GetValueOrDefault(),
            Year = invoice.Year.GetValueOrDefault()
        };
    }

    /// <summary>
    /// Limits the search to the current POS device; without a device, both ids are empty strings.
    /// </summary>
    public void SetUnfiscalizedInvoiceToQuery()
    {
        var posDevice = PosContext?.CurrentPosDevice;

        InvoiceToQuery = new SelectedDocumentSearchParam
        {
            BusinessPremiseId = posDevice?.BusinessPremiseID ?? string.Empty,
            ElectronicDeviceId = posDevice?.ElectronicDeviceID ?? string.Empty,
            Unfiscalized = true
        };
    }

    /// <summary>
    /// Has no premise or device filter, unlike the unfiscalized query.
    /// </summary>
    public void SetUnsynchronizedInvoiceToQuery()
    {
        InvoiceToQuery = new SelectedDocumentSearchParam
        {
            Unsynchronized = true
        };
    }

    /// <summary>
    /// Returns 0 both when there is no device and when the query fails, so callers cannot tell
    /// these cases apart from having no unfiscalized invoices.
    /// </summary>
    public async Task<int> GetUnfiscalizedInvoiceCount()
    {
        var posDevice = PosContext?.CurrentPosDevice;

        if (posDevice != null)
        {
            var command = new GetNumberOfUnfiscalizedInvoicesQuery
            {
                CashierId = LoginService?.CurrentCashier?.Id,
                BusinessPremiseID = posDevice.BusinessPremiseID,
                ElectronicDeviceID = posDevice.ElectronicDeviceID,
            };

            var response = await Mediator.Send(command);
            if (response?.Succeeded == true)
            {
                return response.Data;
            }
        }

        return 0;
    }

    /// <summary>
    /// Fiscalizes the fetched invoices one at a time and counts only the successful ones. The count
    /// of unfiscalized invoices is refreshed after every run that has a device, whatever the query
    /// returned. With no device it returns at once, without a refresh.
    /// </summary>
    public async Task<RefiscalizationResult> RefiscalizeInvoices()
    {
        var posDevice = PosContext?.CurrentPosDevice;

        // The result starts from the UnfiscalizedInvoices value as it stands before this run.
        var fiskRes = new RefiscalizationResult(UnfiscalizedInvoices);

        if (posDevice == null)
            return fiskRes;

        var command = new GetUnfiscalizedInvoicesQuery
        {
            CashierId = LoginService?.CurrentCashier?.Id,
            BusinessPremiseID = posDevice.BusinessPremiseID,
            ElectronicDeviceID = posDevice.ElectronicDeviceID,
        };

        var response = await Mediator.Send(command);
        if (response != null && response.Succeeded && response.Data != null && response.Data.Any())
        {
            foreach (var invoice in response.Data)
            {
                var fiscalizationResult = await FiscalService.FiscalizeInvoice(invoice, false, false);
                if (fiscalizationResult != null)
                {
                    // A failed attempt that still produced a ZOI or EOR is stored, with sync
                    // required, even though it is not counted as a success.
                    if (!fiscalizationResult.IsOk && (!string.IsNullOrEmpty(fiscalizationResult.ZOI) || !string.IsNullOrEmpty(fiscalizationResult.EOR)))
                    {
                        await UpdateEOR(invoice.Id, fiscalizationResult.EOR, fiscalizationResult.ZOI, true);
                    }

                    if (fiscalizationResult.IsOk)
                    {
                        await UpdateEOR(invoice.Id, fiscalizationResult.EOR, fiscalizationResult.ZOI, true);
                        fiskRes.SuccessfullCount++;
                    }
                }
            }
        }

        await RefreshUnfiscalizedInvoicesAsync();

        return fiskRes;
    }

    /// <summary>
    /// Passes the default cancellation token, so this count cannot be cancelled by the caller.
    /// </summary>
    public Task<int> GetUnsynchronizedInvoicesCount()
    {
        return InvoiceService.GetUnsynchronizedInvoiceCount(default);
    }

    /// <summary>
    /// A call made while a sync is running only sets Repeat and returns; the running sync's
    /// completion decides whether to start again.
    /// </summary>
    public void SyncInvoices()
    {
        if (SynchronizationWrapper.IsRunning)
        {
            SynchronizationWrapper.Repeat = true;
            return;
        }

        // The handler is replaced on every start. The result goes to SyncInvoices(string) on the
        // main thread, which refreshes the count and the screen and reads and resets Repeat there.
        SynchronizationWrapper.OnFinished = (s, ex) =>
        {
            // The message is the returned error text, or else the exception's message, or else
            // empty. Only a non-empty message is logged.
            string message = s ?? ex?.Message ?? string.Empty;
            if (!string.IsNullOrEmpty(message))
            {
                Logger.AddToLog("SyncInvoices", $"Error while synchronizing invoices: {message}", LogType.Error);
            }

            MainThread.BeginInvokeOnMainThread(() => SyncInvoices(message));
        };


        TaskHelper.ExecuteTask<string>(SyncLocalInvoicesAsync, SynchronizationWrapper, 0);

        // The portrait navigation container, if any, is notified right after the sync starts,
        // before it finishes.
        RegisterPortraitNavigationContainer?.OnStateChanged();
    }

    /// <summary>
    /// Sends the local invoices waiting for sync. An empty result is success; otherwise the
    /// error lines are returned for SyncInvoices to log.
    /// </summary>
    private async Task<string> SyncLocalInvoicesAsync(CancellationToken cancellationToken)
    {
        var result = await Mediator.Send(new SynchronizationInvoiceTriggerCommand(), cancellationToken);
        // A null result and a failure without ErrorLines both fall back to "Synchronization
        // failed", so a failure never comes back as an empty string.
        return result is { Succeeded: true } ? string.Empty : result?.ErrorLines ?? "Synchronization failed";
    }


    /// <summary>
    /// Looks up the logs of the current Document by premise, device, year and invoice number; a
    /// missing number is sent as an empty string. A failed or empty response gives a new empty
    /// list, never null.
    /// </summary>
    public async Task<List<FURSLogDto>> GetFURSLogs()
    {
        var command = new GetFURSLogQuery
        {
            BusinessPremiseID = Document.BusinessPremiseId,
            ElectronicDeviceID = Document.ElectronicDeviceId,
            Year = Document.Year,
            InvoiceNumber = Document.InvoiceNumber?.ToString() ?? string.Empty
        };

        var response = await Mediator.Send(command);
        if (response != null && response.Succeeded && response.Data != null && response.Data.Any())
        {
            return response.Data;
        }

        return new List<FURSLogDto>();
    }

    /// <summary>
    /// No change, or a change tagged "O", updates the invoice's payments; a change with any other
    /// tag is inserted as a void change.
    /// </summary>
    public Task<bool> SaveInvoice(RegisterInvoice Invoice, IssuedInvoiceChangeModel? change)
    {
        if(change == null || change.Tag.Equals("O"))
            return InvoiceService.UpdateInvoicePayments(Invoice, change);

        return InvoiceService.InsertVoidChange(Invoice, change);
    }

    public Task<bool> UpdateVoidRef(RegisterInvoice Invoice)
    {
        return InvoiceService.UpdateInvoiceRef(Invoice);
    }

    /// <summary>
    /// A null invoice prints nothing. The print dialog opens when forceShow is set or when the
    /// default printer or report is missing.
    /// </summary>
    public async Task Print(InvoiceDto Invoice, Func<Task> onPrintingFinished, Func<Task> onPrintingFailed, string printReason = "", bool forceShow = false)
    {
        if (Invoice != null)
        {
            PrintSettingsDto defaultSettings = await PrintService.GetDefaultSettings("");

            if (forceShow || string.IsNullOrEmpty(defaultSettings.SelectedPrinter) || string.IsNullOrEmpty(defaultSettings.SelectedReport))
            {
                PrintSettingsDto dialogSettings = await PosDialogService.GetPrintDialogContent(defaultSettings.SelectedReport, defaultSettings.SelectedPrinter);

                // If the dialog returns nothing, nothing is printed and neither callback is called
                // from here. The dialog path passes the dialog's SaveToContext choice and an empty
                // reason, so printReason is used only with the default settings.
                if (dialogSettings != null)
                {
                    await PrintService.PrintInvoice(Invoice, onPrintingFinished, onPrintingFailed, dialogSettings.SelectedPrinter, dialogSettings.SelectedReport, dialogSettings.SaveToContext, "", false);
                }
            }
            else
            {
                await PrintService.PrintInvoice(Invoice, onPrintingFinished, onPrintingFailed, defaultSettings.SelectedPrinter, defaultSettings.SelectedReport, false, printReason, false);
            }
        }
    }
}
