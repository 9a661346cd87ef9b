using AutoMapper;
using MediatR;
using Microsoft.JSInterop;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Core.Domain.Client.Entities;
using System.Reactive.Concurrency;
using miteRen.Device.Common.Model;
using System.Data;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Threading.Tasks;
using tempUri = System.Uri;
using SDialogOptions = miteRen.Common.UI.Services.Dialog.Model.SDialogOptions;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem,
    RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
#if INVOICE_VM_OTHER_MODEL // written against another view model (HandleErrorMsgPrintInvoice, selectedPrinter, payments, SetReadOnlyFlag, DownloadPdfInvoice, POSTerminal.Wallester/UPT/Globepay): none stands in this program; the callers use SyncInvoices() (.IssuedInvoices)
    /// <summary>
    /// Runs checkout for the current document: checks that payments cover the total, validates
    /// vouchers, records a return reason, confirms, fiscalizes and outputs the invoice, then starts
    /// a new sale. Returns true only when an invoice was confirmed and its output step finished;
    /// every early exit returns false and clears SyncRunning.
    /// </summary>
    public async Task<bool> SyncInvoices(bool printDictionary, bool showOutputTypeOption)
    {
        // Re-entry guard: a second call while a sync or a print is running returns false straight
        // away and does nothing.
        if (!SyncRunning && !IsPrinting)
        {
            SyncRunning = true;
            var invoiceChangeTask = Task.CompletedTask;
            // The fiscal choice is sent only when it differs from previousOption. The command is
            // started here but awaited only just before confirming, so it runs alongside the
            // payment and voucher checks.
            if (Document.IsFiscalInvoice != previousOption)
            {
                var command = new UpdateInvoiceFiscalChoiceCommand
                {
                    Id = Document.Id,
                    IsFiscalInvoice = Document.IsFiscalInvoice
                };
                invoiceChangeTask = Mediator.Send(command);
            }

            // Both sides are rounded to two decimals before comparing, so tiny floating
            // differences don't block checkout. For example, payments of 9.995 round to 10.00 and
            // cover a total of 10.00. Overpayment passes this check.
            if (Convert.ToDecimal(payments.Sum(s => s.Value.Amount ?? 0).RoundTo(2)) <
                (Document.TotalPayment ?? 0).RoundTo(2))
            {
                // When any payment carries a terminal id, a different message is shown, one that
                // refers to card-terminal payments.
                if (payments.Any(f => !string.IsNullOrEmpty(f.Value.TerminalId)))
                {
                    await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(),
                        Loc.GetInvoicesInvoicePaymentErrorPOS());
                }
                else
                {
                    await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(),
                        Loc.GetInvoicesInvoicePaymentError());
                }

                // Every early return has to clear SyncRunning itself, because the finally block
                // that resets it has not been entered yet.
                SyncRunning = false;
                return false;
            }

            var vouchersCheckAfterSync = await CheckVouchersBeforeSale();
            if (!vouchersCheckAfterSync)
            {
                SyncRunning = false;
                return false;
            }

            if (Document.VoidStatus == InvoiceVoidStatus.Voided)
            {
                IssuedInvoiceChangeModel? changeReason = null;
                // For Quararel returns, a reason already collected for this same invoice id is
                // reused, so the user is not asked twice. A pending reason that belongs to another
                // invoice is ignored.
                if (Document.VoidConnectionType == VoidConnectionType.Quararel &&
                    PendingReturnItemsChange.HasValue &&
                    PendingReturnItemsChange.GetValueOrDefault().InvoiceId == Document.Id)
                {
                    changeReason = PendingReturnItemsChange.GetValueOrDefault().ChangeModel;
                }
                else
                {
                    changeReason = await PosDialogService.GetChangeReasonDialog("S", false, Loc.GetInvoicesInvoiceReturnItemReason());
                }

                // A null reason means the user cancelled the dialog, so the return is abandoned
                // before anything is confirmed.
                if (changeReason != null)
                {
                    if (Document.VoidConnectionType == VoidConnectionType.Quararel)
                    {
                        // For Quararel returns the reason goes into the footer and onto the
                        // returned items. Other voided documents are saved with the whole change
                        // model.
                        string reason = changeReason.Reason!;
                        Document.FooterDescription = reason;
                        await InvoiceService.SetItemReturnReason(Document, reason);
                    }
                    else
                    {
                        await SaveInvoice(Document, changeReason);
                    }
                }
                else
                {
                    SyncRunning = false;
                    return false; //ako je izbrao cancel, onda ne vrsi se povratni.
                }
            }


            // Tells the customer display that payment is finishing. The finally block always
            // raises the matching ended event, even on failure.
            CustomerDisplayPaymentFinishing?.Invoke();

            InvoiceDto? invoice = null;
            bool result = false;
            try
            {
                try
                {
                    // The fiscal-choice update must finish before confirming, so the confirmed
                    // invoice carries the chosen fiscal setting.
                    await invoiceChangeTask;
                    invoice = await ConfirmCurrentInvoice();

                    // The next sale is prepared in the background while fiscalization and printing
                    // run. It is awaited only after the last printed invoice has been recorded.
                    var newInvoiceTask = Task.Run(async () => 
                        await InitializeNewDocument(true));

                    if (invoice is not null)
                    {
                        try
                        {
                            Logger.AddToLog("Fiscalization", "Triggering fiscalization", LogType.Debug);
                            // Fiscalization is requested only when ZOI or EOR is missing. The
                            // local invoice takes the new values only after UpdateEOR reports they
                            // were stored.
                            if (string.IsNullOrEmpty(invoice.ZOI) || string.IsNullOrEmpty(invoice.EOR))
                            {
                                Logger.AddToLog("Fiscalization", "Either ZOI or EOR are not set", LogType.Debug);
                                // Any fiscalization failure is swallowed by the empty catch below,
                                // so printing goes ahead even if fiscal codes could not be
                                // obtained.
                                var fiscalResult = await FiscalService.FiscalizeInvoice(invoice, FailFiscalization);
                                if (fiscalResult is not null)
                                {
                                    if (await UpdateEOR(invoice.Id, fiscalResult.EOR, fiscalResult.ZOI))
                                    {
                                        invoice.EOR = fiscalResult.EOR;
                                        invoice.ZOI = fiscalResult.ZOI;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }

                        // IsPrinting stays true through the whole output step, which makes any
                        // further SyncInvoices calls return early.
                        IsPrinting = true;
                        await SetReadOnlyFlag(false);
                        // Yields so the UI can re-render before the output choice is shown.
                        await Task.Yield();
                        InvoiceOutputType selectedInvoiceOutput = await SelectInvoiceOutput();
                        bool showInvoiceOutputDictionary = selectedInvoiceOutput == InvoiceOutputType.Dictionary;
                        bool printedAsEmail = (selectedInvoiceOutput == InvoiceOutputType.Email);

                        // A failed e-mail leaves printedAsEmail false, so the code falls through
                        // to the printer or screen path below.
                        if (printedAsEmail)
                        {
                            printedAsEmail = await TrySendIssuedInvoiceByEmail(invoice);
                        }

                        bool printed = printedAsEmail;
                        bool postPrintingHandled = false;
                        
                        string? errorPrinting = null;
                        try
                        {
                            if (showInvoiceOutputDictionary)
                            {
                                await DownloadPdfInvoice(invoice, false);
                                printed = true;
                            }
                            else if (!printed && PrintContainer != null)
                            {
                                // Screen printing only decides which slip flags to pass to
                                // PrintAsPdf. The device branch below prints the slips itself.
                                // Both branches must follow the same per-terminal rules.
                                if(PrintToScreen)
                                {
                                    bool printWithMiteRen = false;
                                    bool printWithExternalTerminal = false;

                                    // An empty string or "[]" means no card-terminal slips were
                                    // recorded for this invoice.
                                    if(!string.IsNullOrEmpty(invoice.PosTerminalSlip) && !invoice.PosTerminalSlip.Equals("[]"))
                                    {
                                        var settings = await TerminalService.GetSettings();
                                        if (settings is not null)
                                        {
                                            if (settings.POSTerminalType == POSTerminal.Globepay.ToString())
                                            {
                                                var terminalResults = JsonSerializer.Deserialize<List<POSTerminalResponse>>(invoice.PosTerminalSlip);
                                                // For Globepay, our own slip copy is printed only
                                                // when PrintWithMiteRen is set. It is then printed
                                                // either because issuer copies are enabled or
                                                // because a terminal result has
                                                // SignatureLinePrintFlag "0".
                                                if (settings.PrintWithMiteRen && (settings.PrintIssuerCopy == true || 
                                                    (terminalResults != null && terminalResults.Where(w => w.SignatureLinePrintFlag == "0").Any())))
                                                {
                                                    printWithMiteRen = true;
                                                }
                                            }
                                            else if (settings.POSTerminalType == POSTerminal.Wallester.ToString())
                                            {
                                                // Wallester never prints our copy from miteRen
                                                if (settings.PrintIssuerCopy == true)
                                                {
                                                    printWithExternalTerminal = true;
                                                }
                                            }
                                            else if (settings.POSTerminalType == POSTerminal.TeroR_PRO.ToString())
                                            {
                                                // never printed ours from out app
                                                if (settings.PrintIssuerCopy == true)
                                                {
                                                    printWithExternalTerminal = true;
                                                }
                                            }
                                            else if (settings.POSTerminalType == POSTerminal.UPT.ToString())
                                            {
                                                if (settings.PrintIssuerCopy == true)
                                                {
                                                    printWithMiteRen = true;
                                                }
                                            }
                                        }
                                    }

                                    await PrintContainer.PrintAsPdf(invoice, selectedPrinter, "", printWithMiteRen, printWithExternalTerminal, true);
                                    printed = true;
                                }
                                else
                                {
                                    // Bluetooth is enabled before a device print, since the
                                    // printer may be connected over it.
                                    await bluetoothPermissionsService.ForceEnableBluetooth();
                                    
                                    await PrintContainer.Print(invoice, HandleErrorMsgFailedToConnectPrinter, HandleErrorMsgPrintInvoice, selectedPrinter, "", true);

                                    // The issue note is an extra print, controlled only by the
                                    // EnableIssueNotePrinting common parameter.
                                    if (ParameterLoader.CommonParameters?.EnableIssueNotePrinting ?? false)
                                    {
                                        await PrintContainer.PrintIssueNote(invoice, HandleErrorMsgFailedToConnectPrinter, HandleErrorMsgPrintInvoice, selectedPrinter, "", true);
                                    }

                                    if (!string.IsNullOrEmpty(invoice.PosTerminalSlip) && !invoice.PosTerminalSlip.Equals("[]"))
                                    {
                                        var settings = await TerminalService.GetSettings();
                                        if (settings is not null)
                                        {
                                            if (settings.POSTerminalType == POSTerminal.Globepay.ToString())
                                            {
                                                var terminalResults = JsonSerializer.Deserialize<List<POSTerminalResponse>>(invoice.PosTerminalSlip);
                                                if (settings.PrintWithMiteRen && (settings.PrintIssuerCopy == true ||
                                                    (terminalResults != null && terminalResults.Where(w => w.SignatureLinePrintFlag == "0").Any())))
                                                {
                                                    await PrintContainer.PrintIssuerSlips(
                                                        invoice
                                                        , HandleErrorMsgPrintInvoice
                                                        , true);
                                                }
                                            }
                                            else if (settings.POSTerminalType == POSTerminal.Wallester.ToString())
                                            {
                                                // Wallester never prints our copy from miteRen
                                                if (settings.PrintIssuerCopy == true)
                                                {
                                                    await PrintContainer.PrintTextSlip(
                                                        invoice.PosTerminalMerchantSlip
                                                        , HandleErrorMsgPrintInvoice
                                                        , true);
                                                }
                                            }
                                            else if (settings.POSTerminalType == POSTerminal.TeroR_PRO.ToString())
                                            {
                                                if (settings.PrintIssuerCopy == true)
                                                {
                                                    await PrintContainer.PrintTextSlip(
                                                        invoice.PosTerminalMerchantSlip
                                                        , HandleErrorMsgPrintInvoice
                                                        , true);
                                                }
                                            }

                                            else if (settings.POSTerminalType == POSTerminal.UPT.ToString())
                                            {
                                                if (settings.PrintIssuerCopy == true)
                                                {

                                                    await PrintContainer.PrintIssuerSlips(
                                                        invoice
                                                        , HandleErrorMsgPrintInvoice
                                                        , true);
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        catch (Exception e)
                        {
                            // Print failures are recorded, not thrown. HandleInvoicePostPrinting
                            // receives the message together with a callback that downloads the PDF
                            // instead.
                            errorPrinting = e.Message;
                        }
                        if(!postPrintingHandled)
                        {
                            await HandleInvoicePostPrinting(printed, invoice, errorPrinting, async (invoiceToDownload) => await DownloadPdfInvoice(invoiceToDownload, true));
                            postPrintingHandled = true;
                        }

                        IsPrinting = false;
                        await SetReadOnlyFlag(false);
                        // Records the printed invoice and its payments before waiting for the new
                        // document, so the hand-over to the next sale happens only after this
                        // invoice is recorded.
                        SetLastPrintedInvoice(invoice, payments, true);
                        await newInvoiceTask;
                        // This call to the parameterless overload is not awaited.
                        SyncInvoices();
                        result = true;
                    }
                    else
                    {
                        // ConfirmCurrentInvoice returned null: nothing was confirmed, so the
                        // method returns false without printing.
                        SyncRunning = false;
                    }
                }
                catch (InvoiceException)
                {
                    // InvoiceException turns into a false result. Other exceptions still propagate
                    // after the finally block runs.
                    result = false;
                }
            }
            finally
            {
                // Always runs, so the display, the print and sync flags, and the read-only state
                // are reset whether the method succeeds, returns false, or throws.
                CustomerDisplayPaymentFinishingEnded?.Invoke();
                IsPrinting = false;
                SyncRunning = false;
                await SetReadOnlyFlag(false);
            }
            return result;
        }
        return false;
    }
#endif
}
