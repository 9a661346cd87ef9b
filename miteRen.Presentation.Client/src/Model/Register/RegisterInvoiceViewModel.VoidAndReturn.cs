using AutoMapper;
using AutoMapper.Internal;
using AutoMapper.Internal.Mappers;
using miteRen.Common.Constants;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models.Lannezo.Request;
using miteRen.Common.Models.Lannezo.Response;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Document;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Model;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.Register;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using miteRen.Common.UI.Services;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : 
    RegisterBaseItemViewModel<
        RegisterInvoice, 
        RegisterInvoiceItem, 
        RegisterInvoiceHeaderViewModel>,
    Core.Application.Client.Features.Document.Services.IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem> {
#if INVOICE_VM_OTHER_MODEL // written against another view model (OnPOSOperationNeeded, ErrorProcessingService, Sender, InvoiceStatus, ClientErrorLog, GetPOSTransactionConfigureRequest): none stands in this program; VoidInvoice(bool…)/ReturnInvoice have no callers
    /// <summary>
    /// Performs the full invoice void / cancellation flow
    /// </summary>
    /// <param name="confirmed">Whether a user confirmation was already performed before this method call</param>
    /// <param name="OnVoidOnPOS">Action to execute instead of default void processing method when voiding LANNEZO POS FISCAL transaction</param>
    /// <param name="OnVoidCancelled">Action to execute if user cancels the void, after void is already performed</param>
    /// <param name="OnVoidFinished">Action to execute when void is finished</param>
    /// <param name="partialInvoiceItems">List of specific item codes to be voided</param>
    /// <returns>A <see cref="Task"/> that completes when the invoice void has been processed.</returns>
    public async Task<bool> VoidInvoice(bool confirmed, Action? OnVoidOnPOS = null, Action? OnVoidCancelled = null, Action<InvoiceDto?>? OnVoidFinished = null, List<string>? partialInvoiceItems = null) {

        // Mark any void attempt so new targeted references are not created after an interrupted void.
        await this.MarkReferenceBlocked(await this.CreateDiagnosticPayload(action: "operation_invoice_void", summary: ((DocumentHeadDto)this.Document).DocumentNr));

        // Refresh invoice data from server to get latest data / status authority / etc.
        var originalInvoice = await Sender.Send(new GetInvoiceQuery(((DocumentHeadDto)this.Document).Id)) ?? new InvoiceDto();
        
        // Set only inside the OnFinished handler, once bookkeeping has produced the negative
        // document. The general catch reads it to choose between a full reset and a plain cancel,
        // because after that point the original invoice may already be marked VOID.
        var lastTransaction = false;

        // If invoice is already voided or is cancelled, show info message and block void
        if(originalInvoice.Status is InvoiceStatus.VOID or InvoiceStatus.CANCELLED) {
            var errorMessageKey = originalInvoice.Status == InvoiceStatus.VOID ? 
                "OperationFailedInvoiceAlreadyVoided" : "OperationFailedInvoiceCancelled";

            await this.DialogProxyService.ShowError(Loc.GetGlobalError(errorMessageKey), Loc.GetGlobalTitle("OperationFailed"));
            await this.ClearReferenceBlocked();
            return false;
        }

        var req = new GetPOSTransactionConfigureRequest(originalInvoice.IssuedLocationId);
        var getPOSTransactionResponse = await Sender.Send(req);

        var message = getPOSTransactionResponse.message;
        var affiliateId = getPOSTransactionResponse.affiliateId;
        var getTerminalResponse = getPOSTransactionResponse.terminal;

        POSTerminalResponse? terminal = null;

        // Automatic terminal processing needs all three conditions: the terminal is configured,
        // its configuration is valid, and its affiliate matches the invoice. If any of them fails,
        // the else branch only reports the problem and returns false.
        if(getPOSTransactionResponse.configured && getPOSTransactionResponse.configurationValid && getPOSTransactionResponse.affiliateMatchesInvoice(originalInvoice)) {
            var terminalResponse = await RunProgressDialog(MessageContent.CardResponse, Loc.GetPOSOperationVoid(), async token => {
                var voidResult = await Sender.Send(new VoidTransactionRequest(old: getPOSTransactionResponse, invoice: originalInvoice), token);

                // The terminal reply counts as a completed void only when some message line ends
                // with "END VOID TRANSACTION", compared case-insensitively after trimming. If
                // message is null the expression yields false, so a null message is let through
                // and not reported here.
                if(!voidResult.message?.Any(m => m.Trim().EndsWith("END VOID TRANSACTION", StringComparison.OrdinalIgnoreCase)) ?? false) {
                    await DialogProxyService.ShowException(new("Operation_Invoice_Void", $"{string.Join("", voidResult.message ?? [])} - ver. {this.CurrentVersion}", Now));

                    // An empty response has a null terminal. That sends the flow into the manual
                    // or simulator branch below, not into the error branch.
                    return new POSTerminalResponse();
                }

                return voidResult;
            });

            terminal = terminalResponse.terminal;

            // Only POS messages are shown in the dialog as non-interruptible information.
            // The return flow itself must not pass through inaccessible dialog controls.

            // If terminal does not exist, in most cases this means invalid LANNEZO POS configuration, so client as actual POS forwards invoice payments to payment simulation operations.
            if(terminal is null || (terminal.LocalFlag ?? "").Equals(LocalMethodTransactionType.MANUAL_TRANSACTION)) {

                // Redirect to next POS SIMULATOR operation (transfers to payment)
                this.OnPOSOperationNeeded(operation => {
                    operation.Void = true;
                    operation.RedirectToPayment = true;

                    operation.RedirectSource = this.Document;
                    operation.InvoiceToVoid = originalInvoice;
                    operation.VoidedInvoiceItems = partialInvoiceItems;

                    // Ensure that void is cancelled if it fails / cannot be processed / is not possible
                    operation.FailureCallback += async () => {
                        await this.DiscardDraftDocument(((DocumentHeadDto)this.Document).Id, true, true);
                        await this.InitializeFromDraftDocument(requestToDialog: false);
                        await InitializeNewDocument(requestToDialog: true);

                        OnVoidCancelled?.Invoke();
                    };
                });

                // Runs when the simulator or payment redirect finishes. It is async void, so any
                // exception it throws is not observed by VoidInvoice, whose return value has
                // already been given.
                async void voidFinishedCallback(InvoiceDto? invoice) {
                    this.SyncInvoices();
                    await HandleInvoicePostPrinting(false, invoice, null, invoiceToDownload => DownloadInvoicePdf(invoiceToDownload, true));

                    // Offers the PDF of the finished invoice for saving
                    async Task DownloadInvoicePdf(InvoiceDto invoiceToDownload, bool requestConfirmation) {
                        if(requestConfirmation) {
                            var downloadResult = await DialogProxyService.Show<InvoicePDFDownloadDialogContent>(
                                Loc.GetExceptionPrintTitle(),
                                parameters => {
                                    parameters.Add("Invoice", invoiceToDownload);
                                    parameters.Add("A4", false);
                                },
                                options => options.AddPrimaryFooterButton(button => {
                                    button.Text = Loc.GetExceptionPrintDownloadFileButton();
                                    button.Submit = true;
                                }));

                            // A dismissed dialog yields null, and null counts as not confirmed, so
                            // nothing is saved.
                            if(downloadResult?.HasConfirmed != true) {
                                return;
                            }
                        }

                        await using var scope = ServiceScopeFactory.CreateAsyncScope();
                        // The file name is the invoice's FURS number for this Country plus ".pdf".
                        // When there is no PrintContainer the content is an empty byte array and
                        // no report bytes are taken.
                        await scope.ServiceProvider.GetRequiredService<IFileManagerService>().SavePdfAsync(
                            invoiceToDownload.GetFURSNumber(Country) + ".pdf",
                            () => PrintContainer != null
                                ? PrintContainer.GetReportBytes(invoiceToDownload, "", "")
                                : Task.FromResult(Array.Empty<byte>()));
                    }
                }

                // Opened the document in order to be redirected to payment, must redirect.
                if(await this.OpenInvoice(new() { Invoice = originalInvoice }, RegisterInvoicePrimaryActionType.Pay, false, invoicePayment => {
                    invoicePayment.IsVoided = true;
                }, voidFinishedCallback)) {

                    Console.WriteLine("Invoice redirect to payment operation started.");

                    return true;
                }

                Console.WriteLine("Invoice redirect to payment interrupted.");
                return false;
            }
            else {
                // The terminal's error text is ignored only when the receipt was printed and the
                // result code is exactly "Success". Any other state surfaces ErrorMessage, and
                // only a non-blank message stops the void here.
                var terminalErrorMessage = terminal?.IsPrinted == true && terminal?.ResultCode == "Success"
                    ? null
                    : terminal?.ErrorMessage;
                if(!string.IsNullOrWhiteSpace(terminalErrorMessage)) {
                    await DialogProxyService.ShowException(new(Loc.GetGlobalError("DefaultExceptionMessage"), $"Invoice automatic void failed before cash refund / PND operation - {string.Join(" ", message ?? [])}; {terminalErrorMessage}", Now));
                    return false;
                }
            }

        }
        else {
            await this.ClearReferenceBlocked();
            if(getPOSTransactionResponse.hasSpecificError) {
                var error = getPOSTransactionResponse.specificError!;
                await this.RemotePost(new ClientErrorLog {
                    Code = error.Type,
                    Message = error.Message,
                    OccuredAt = Now
                });

                // When the user dismisses the details, the method returns false right away.
                // Confirming only falls through to the same false return.
                if(!await this.DialogProxyService.ShowException(new SErrorMessage { ExceptionDetails = [error.Details], MessageTitle = error.Message })) {
                    return false;
                }
            }
            else {
                await this.DialogProxyService.ShowError(getPOSTransactionResponse.getUserDisplayMessageOrFallback(
                    fallbackKey: "LannezoPosNotActive",
                    poor => Loc.GetGlobalError(poor, "LannezoPosNotActive")),
                        Loc.GetGlobalTitle("OperationFailed"));
            }

            return false;
        }

        try {

            //----------------------------- BUSINESS LOGIC

            bool voidFinishedCallbackStarted = false;
            var voidFinished = new TaskCompletionSource<InvoiceDto?>();
            Task? voidCancellationTask = null;

            void onPerformVoidTransactionFinished(InvoiceDto? invoice) {
                voidFinishedCallbackStarted = true;
                voidFinished.TrySetResult(invoice);
            }

            // Ensure that void is cancelled if it fails / cannot be processed / is not possible
            this.OnPOSOperationNeeded(operation => {
                operation.Void = true;
                operation.RedirectToPayment = false;

                operation.InvoiceToVoid = originalInvoice;
                operation.VoidedInvoiceItems = partialInvoiceItems;
                operation.OnPerformVoidTransactionFinished += onPerformVoidTransactionFinished;
                operation.FailureCallback += async () => {
                    voidCancellationTask = this.DiscardDraftDocument(((DocumentHeadDto)this.Document).Id, true, true).ContinueWith(async _ => {
                        if(!await this.InitializeFromDraftDocument(requestToDialog: false)) {
                            await InitializeNewDocument(requestToDialog: true);
                        }

                        OnVoidCancelled?.Invoke();
                    });
                };
                    
                    // This handler is registered with the operation and removes itself on the
                    // first Void flag. If the terminal sent no associated transactions, it adds a
                    // single retail transaction rebuilt from the configuration response, so the
                    // void still carries the original RRN, STAN, PAN and timestamps. The handler
                    // dereferences the terminal argument without a null check.
                    void onTerminalFlagReceived(POSTerminalResponse? terminal) {
                        if(LocalMethodOperation.Void.GetFlag() == terminal!.LocalFlag) {
                            if(terminal.AssociatedTransactions.Length == 0) {
                                terminal.AssociatedTransactions = [new POSTransactionResponse {
                                    AffiliateId = affiliateId ?? string.Empty,
                                    TransactionType = LocalMethodTransactionType.RETAIL_TRANSACTION,
                                    TransactionTotalAmount = -1,
                                    TransactionAmount = Convert.ToDecimal(originalInvoice.GetTotalGrossIssuedValue()),
                                    TransactionKey = getTerminalResponse.TransactionKey,
                                    Tin = getTerminalResponse.Tin,
                                    SubtotalAmount = Convert.ToDecimal(originalInvoice.GetTotalOriginalPrice() - (originalInvoice.GetTotalVolumeDiscount() + originalInvoice.GetTotalDirectDiscount())),
                                    TaxBreakDown = getTerminalResponse.TaxBreakDown,
                                    MerchantReceiptRequiredFlag = getTerminalResponse.MerchantReceiptRequiredFlag,
                                    MessageExtension = getTerminalResponse.MessageExtension,
                                    MessageExtensionLength = getTerminalResponse.MessageExtensionLength,
                                    ApplicationSenderId = ApplicationConstants.NAME,
                                    OriginalTransactionDateTime = getTerminalResponse.TransactionDateTime,
                                    OriginalLocalTransactionDateTime = getTerminalResponse.LocalTransactionDateTime,
                                    OriginalRRN = getTerminalResponse.Rrn,
                                    OriginalStan = getTerminalResponse.Stan,
                                    OriginalSTPan = getTerminalResponse.SipanMasked,
                                    OriginalExponent = getTerminalResponse.Exponent,
                                    OriginalCurrency = getTerminalResponse.Currency,
                                    EmvCardEntryMode = getTerminalResponse.EntryMod,
                                    CardPresentFlag = getTerminalResponse.PresentFlag,
                                    PosEntryMode = getTerminalResponse.PosEntry,
                                    PanMasked = getTerminalResponse.PANMasked,
                                    TransactionDateTime = getTerminalResponse.TransactionDateTime
                                }];
                            }
                            operation.OnOpticalReaderFlagReceived -= onTerminalFlagReceived;
                        }
                    };

                    operation.OnOpticalReaderFlagReceived += onTerminalFlagReceived;

                operation.OnFinished += async data => {
                    // The payment methods are copied from the voucher's issued invoice only for an
                    // OPENING voucher. Here terminal is the captured local, which is non-null on
                    // this path because a null terminal returns earlier in the redirect branch.
                    if(data.VoucherType is VoucherType.OPENING && data.VoucherSource?.IssuedInvoice is not null) {
                        terminal.PaymentMethods = Device.Common.Utils.POSNetUtils.GetPaymentMethods(data.VoucherSource.IssuedInvoice);
                    }

                    var optionsBookkeeping = new BookkeepingGenerationOptions(
                        ShouldFlushPendingChanges: false,
                        ShouldMarkInvoiceForFursResend: true,
                        ShouldEnqueueInvoiceForBookkeepingSending: false);

                    // The "cancellation" document takes a single payment with an empty method and
                    // the full gross issued value. The options mark it for FURS resend but neither
                    // flush pending changes nor queue it for bookkeeping sending.
                    var (bookkeepingGenerationResult, newInvoice) = await this.GenerateInvoiceBookkeeping(
                        customTerminalObj: terminal, 
                        options: optionsBookkeeping,
                        customPaymentObj: new InvoicePayment {
                            PaymentMethod = string.Empty,
                            Amount = originalInvoice.GetTotalGrossIssuedValue(),
                        }); // "cancellation" / negative document)

                    lastTransaction = true;

                    // The original is set to VOID inside the status dialog, and only after the
                    // bookkeeping document exists. The voucher operation then runs against that
                    // new target invoice.
                    await this.RunStatusDialog(Loc.GetGlobalMessage("VoucherOrderFisc"), async (token) => {
                        await Sender.Send(
                            new ChangeInvoiceStatusCommand(originalInvoice.Id, InvoiceStatus.VOID), token);

                        // HandleVoucherOrderOperation works on data.Document, so the new document
                        // must be assigned before the call.
                        data.Document = bookkeepingGenerationResult.TargetInvoice;
                        await HandleVoucherOrderOperation(token, data);
                    }, Device.Common.Utils.POSNetUtils.HasFiscalizationPrefix(message));
                };
            });

            // Opens the invoice draft (clone) so the operation can be performed from there.
            var (targetInvoice, _) = await this.OpenInvoiceAsDraftDocument(originalInvoice);

            // Apply REFERENCED_DOCUMENTS on the terminal LANNEZO POS FISCAL operation (ReturningGoodsOperation, when it will execute...
            // ...void data for the invoice authorization)
            this.OnPOSOperationCreated = (operation, operationTag) => {
                if(operationTag == "Void") {
                    ((DocumentHeadView)this.ViewHead).BeforeOpenDocument(new {
                        RegisterInvoice = targetInvoice
                    });
                }
            };

            //----------------------------- BUSINESS LOGIC END

            var hasSuccess = await this.PerformInvoiceOperation(InvoiceOperation.Void);

            // Prevents any intercepting via non-returned this.OnPOSOperationNeeded
            this.OnPOSOperationNeeded(null);

            // Back to guaranteed non-null void finished callback behavior
            if(voidFinished.Task.IsCompleted) {
                var finishedInvoice = voidFinished.Task.Result;
                OnVoidFinished?.Invoke(finishedInvoice);
            }
            else {
                OnVoidCancelled?.Invoke();
            }

            return hasSuccess;
        } catch(RecalculationIncompleteException ex) { 
            await ErrorProcessingService.HandleUnexpectedAsync(ex);

            // Prevents any intercepting via non-returned this.OnPOSOperationNeeded
            this.OnPOSOperationNeeded(null);

            OnVoidCancelled?.Invoke();

            return false;
        } catch(System.Exception ex) {
            await ErrorProcessingService.HandleUnexpectedAsync(ex, action: "Operation_Invoice_Void");

            // Prevents any intercepting via non-returned this.OnPOSOperationNeeded
            this.OnPOSOperationNeeded(null);

            // When the invoice is already voided, the cancel path cannot restore it to payment or
            // draft. The caller is told the void finished with a null invoice, and the register is
            // reset to a fresh draft.
            if(lastTransaction) {
                // If there was an exception in the saving phase and the invoice was already sent out, we must set everything to default, since the user will have no options to return it to the payment screen (Android client) or draft.
                OnVoidFinished?.Invoke(null);
                // Releases the leftover draft invoice and creates a fresh one so the user is not stuck on the post-void screen.
                await this.DiscardDraftDocument(((DocumentHeadDto)this.Document).Id, true, true);
                if(!await this.InitializeFromDraftDocument(requestToDialog: false)) {
                    await InitializeNewDocument(requestToDialog: true);
                }
            }
            else {
                OnVoidCancelled?.Invoke();
            }

            return false;
        } finally {
            // No void transaction will execute after this point on the same way; clear the marker so future invoice actions can start clean.
            await this.ClearReferenceBlocked();
        }
    }

    private async Task PerformInvoicePartialVoid(InvoiceDto invoice, IssuedInvoiceChangeModel change) {
        // Multiplying by -1 turns the auto-payment amount into a refund.
        var selectedOption = -1;

        // Refunds by cash whatever was not paid by automatic payments (and voucher items with negative price)
        if (invoice.Payments.Any(f => f.AutoPayments == 0) || invoice.Items.Any(f => f.VoucherType is not VoucherType.None && f.Price < 0)) {
            var autoPaymentsSum = invoice.Payments.Where(f => f.AutoPayments == 0).Sum(f => f.Amount) ?? 0;
            // The cash refund is minus the manual payments plus the (negative) voucher values. For
            // example, 30.00 paid manually with a voucher item of -5.00 gives -30 + -5 = -35.00.
            var voidMoneyOnly = -autoPaymentsSum + (invoice.Items.Where(f => f.VoucherType is not VoucherType.None && f.Price < 0).Sum(s => s.Value) ?? 0);

            // When no cash method is configured, the id falls back to the empty string, the
            // dictionary lookup fails, and PaymentMethodObj stays null.
            var cashPayment = this.CodeTableCacheService.PaymentMethods.Where(f => f.IsCash).Select(f => f.Id).FirstOrDefault() ?? string.Empty;
            this.CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(cashPayment, out var cashPaymentMethod);
            var autoPayment = new RegisterInvoicePayment() {
                Id = GuidHelper.GetUUID(),
                InvoiceId = invoice.Id,
                PaymentMethod = cashPayment,
                PaymentMethodObj = cashPaymentMethod,
                Amount = voidMoneyOnly
            };
            this.PaymentSummaryModel.AddRow(autoPayment);
            this.PaymentMethodsModel.Rows.Add(autoPayment);
        }

        // Only the first auto payment gets reversed. Post-printing runs only when such a payment
        // exists.
        var payment = invoice.Payments.FirstOrDefault(f => f.AutoPayments != 0);
        if (payment is not null) {
            // A new id keeps the refund row separate from the original payment. This mutates the
            // InvoiceDto passed in.
            payment.Id = GuidHelper.GetUUID();
            payment.Amount *= selectedOption;
            var convPayment = this.Mapper.Map<RegisterInvoicePayment>(payment );
            this.CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(convPayment.PaymentMethod, out var convPaymentMethod);
            convPayment.PaymentMethodObj = convPaymentMethod;
            this.PaymentSummaryModel.AddRow(convPayment);
            this.PaymentMethodsModel.Rows.Add(convPayment);

            await this.HandleInvoicePostPrinting(change: change);
        }
    }

    /// <summary>
    /// This mirrors VoidInvoice for goods returns, with two differences: it does not refresh the
    /// invoice or check its status, and it never sets the reference-blocked marker, although the
    /// finally block still clears it.
    /// </summary>
    public async Task<bool> ReturnInvoice(InvoiceDto originalInvoice, POSTerminalResponse getTerminalResponse, List<string>? partialInvoiceItems = null, Action? OnVoidOnPOS = null, Action? OnVoidCancelled = null, Action<InvoiceDto> OnVoidFinished = null) {

        try {

            var voidFinished = new TaskCompletionSource<InvoiceDto?>();

            var req = new GetPOSTransactionConfigureRequest(originalInvoice.IssuedLocationId);
            var getPOSTransactionResponse = await Sender.Send(req);

            var message = getPOSTransactionResponse.message;
            var configurationValid = getPOSTransactionResponse.configurationValid;
            var configured = getPOSTransactionResponse.configured;

            POSTerminalResponse? terminal = null;

            if(configurationValid && configured && getPOSTransactionResponse.affiliateMatchesInvoice(originalInvoice)) {
                var terminalResponse = await RunProgressDialog(MessageContent.CardResponse, Loc.GetPOSOperationReturn(), async token =>
                    await Sender.Send(new ReturnGoodsTransactionRequest(old: getPOSTransactionResponse, invoice: originalInvoice), token));

                terminal = terminalResponse.terminal;

                // Only POS messages are shown in the dialog as non-interruptible information.
                // The return flow itself must not pass through inaccessible dialog controls.

                // If terminal does not exist, in most cases this means invalid LANNEZO POS configuration, so client as actual POS forwards invoice payments to payment simulation operations.
                if(terminal is null || (terminal.LocalFlag ?? "").Equals(LocalMethodTransactionType.MANUAL_TRANSACTION)) {

                    // Redirect to next POS SIMULATOR operation (transfers to payment)
                    this.OnPOSOperationNeeded(operation => {
                        operation.Return = true;
                        operation.RedirectToPayment = true;

                        operation.RedirectSource = this.Document;
                        operation.InvoiceToReturn = originalInvoice;
                        operation.VoidedInvoiceItems = partialInvoiceItems;

                        // Ensure that void is cancelled if it fails / cannot be processed / is not possible
                        operation.FailureCallback += async () => {
                            await this.DiscardDraftDocument(((DocumentHeadDto)this.Document).Id, true, true);
                            await this.InitializeFromDraftDocument(requestToDialog: false);
                            await InitializeNewDocument(requestToDialog: true);

                            OnVoidCancelled?.Invoke();
                        };
                    });

                    async void voidFinishedCallback(InvoiceDto? invoice) {
                        this.SyncInvoices();
                        await HandleInvoicePostPrinting(false, invoice);
                    }

                    // Opened the document in order to be redirected to payment, must redirect.
                    if(await this.OpenInvoice(new() { Invoice = originalInvoice }, RegisterInvoicePrimaryActionType.Pay, false, invoicePayment => {
                        invoicePayment.IsVoided = true;
                    }, voidFinishedCallback)) {

                        Console.WriteLine("Invoice redirect to payment / return operation started.");

                        return true;
                    }
                    else {
                        Console.WriteLine("Invoice redirect to payment / return interrupted.");
                        return false;
                    }
                }
                else {
                    var terminalErrorMessage = terminal?.IsPrinted == true && terminal?.ResultCode == "Success"
                        ? null
                        : terminal?.ErrorMessage;
                    if(!string.IsNullOrWhiteSpace(terminalErrorMessage)) {
                        await DialogProxyService.ShowException(new(Loc.GetGlobalError("DefaultExceptionMessage"), $"Invoice return failed before PND / return operation - {string.Join(" ", message ?? [])}; {terminalErrorMessage}", Now));
                        return false;
                    }
                }
            }

            else {
                if(getPOSTransactionResponse.hasSpecificError) {
                    var error = getPOSTransactionResponse.specificError!;
                    await this.RemotePost(new ClientErrorLog {
                        Code = error.Type,
                        Message = error.Message,
                        OccuredAt = Now
                    });

                    if(!await this.DialogProxyService.ShowException(new SErrorMessage { ExceptionDetails = [error.Details], MessageTitle = error.Message })) {
                        return false;
                    }
                }
                else {
                    await this.DialogProxyService.ShowError(getPOSTransactionResponse.getUserDisplayMessageOrFallback(
                        fallbackKey: "LannezoPosNotActive",
                        poor => Loc.GetGlobalError(poor, "LannezoPosNotActive")),
                            Loc.GetGlobalTitle("OperationFailed"));
                }

                return false;
            }

            var voidFinishedCallbackStarted = false;
            Task? voidCancellationTask = null;

            void onPerformVoidTransactionFinished(InvoiceDto? invoice) {
                voidFinishedCallbackStarted = true;
                voidFinished.TrySetResult(invoice);
            }

            // Ensure that void is cancelled if it fails / cannot be processed / is not possible
            this.OnPOSOperationNeeded(operation => {
                operation.Return = true;

                operation.VoidedInvoiceItems = partialInvoiceItems;
                operation.InvoiceToReturn = originalInvoice;

                operation.OnPerformVoidTransactionFinished += onPerformVoidTransactionFinished;
                operation.FailureCallback += () => {
                    async Task Callback() {
                        await this.DiscardDraftDocument(((DocumentHeadDto)this.Document).Id, true, true);
                        if(!await this.InitializeFromDraftDocument(requestToDialog: false)) {
                            await InitializeNewDocument(requestToDialog: true);
                        }
                        OnVoidCancelled?.Invoke();
                    }

                    // The cleanup task is kept but not awaited, so the cancel callback can run
                    // after ReturnInvoice has returned.
                    voidCancellationTask = Callback();
                };
                operation.OnFinished += async data => {
                    if(data.VoucherType is VoucherType.OPENING && data.VoucherSource?.IssuedInvoice is not null) {
                        // terminal is non-null here because a null terminal takes the redirect
                        // branch and returns.
                        terminal.PaymentMethods = Device.Common.Utils.POSNetUtils.GetPaymentMethods(data.VoucherSource.IssuedInvoice);
                    }

                    var optionsBookkeeping = new BookkeepingGenerationOptions(
                        ShouldFlushPendingChanges: false,
                        ShouldMarkInvoiceForFursResend: true,
                        ShouldEnqueueInvoiceForBookkeepingSending: false);

                    // This is the same negative document as in the void flow. A completed return
                    // also sets the original invoice status to VOID.
                    var (bookkeepingGenerationResult, returnInvoice) = await this.GenerateInvoiceBookkeeping(
                        customTerminalObj: terminal,
                        options: optionsBookkeeping,
                        customPaymentObj: new InvoicePayment {
                            PaymentMethod = string.Empty,
                            Amount = originalInvoice.GetTotalGrossIssuedValue(),
                        }); // "cancellation" / neg. document

                    // Resuming original POS operation
                    await this.RunStatusDialog(Loc.GetGlobalMessage("VoucherOrderFisc"), async token => {
                        await Sender.Send(
                            new ChangeInvoiceStatusCommand(originalInvoice.Id, InvoiceStatus.VOID), token);

                        data.Document = bookkeepingGenerationResult.TargetInvoice;
                        await HandleVoucherOrderOperation(token, data);
                    }, Device.Common.Utils.POSNetUtils.HasFiscalizationPrefix(message));
                };
            });

            // Opens the invoice draft so the document can be saved
            var (targetInvoice, targetTab) = await this.OpenInvoiceAsDraftDocument(originalInvoice);

            // Apply REFERENCED_DOCUMENTS on the terminal LANNEZO POS FISCAL operation (ReturningGoodsOperation, when it will execute...
            // ...void data for the invoice authorization)
            this.OnPOSOperationCreated = (operation, operationTag) => {
                // Only the operation tagged "Return" receives the draft clone.
                if(operationTag == "Return") {
                    ((DocumentHeadView)this.ViewHead).BeforeOpenDocument(new {
                        RegisterInvoice = targetInvoice
                    });
                }
            };

            var hasSuccess = await this.PerformInvoiceOperation(InvoiceOperation.Return);

            // Prevents any intercepting via non-returned this.OnPOSOperationNeeded
            this.OnPOSOperationNeeded(null);

            // Back to guaranteed non-null void finished callback behavior
            if(voidFinished.Task.IsCompleted) {
                var finishedInvoice = voidFinished.Task.Result;
                OnVoidFinished?.Invoke(finishedInvoice);
            }
            else {
                OnVoidCancelled?.Invoke();
            }

            return hasSuccess;
        } catch(RecalculationIncompleteException ex) { 
            await ErrorProcessingService.HandleUnexpectedAsync(ex);

            // Prevents any intercepting via non-returned this.OnPOSOperationNeeded
            this.OnPOSOperationNeeded(null);

            OnVoidCancelled?.Invoke();

            return false;
        } catch(System.Exception ex) {
            await ErrorProcessingService.HandleUnexpectedAsync(ex, action: "Operation_Invoice_Return");

            // Prevents any intercepting via non-returned this.OnPOSOperationNeeded
            this.OnPOSOperationNeeded(null);

            OnVoidCancelled?.Invoke();

            return false;
        } finally {
            // Return flow is complete either way; clear the reference-blocked marker.
            await this.ClearReferenceBlocked();
        }
    }
#endif
}
