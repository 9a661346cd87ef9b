using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Device.Common.Model;
using SIX.TimApi;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel
    : RegisterBaseItemViewModel<
            RegisterInvoice,
            RegisterInvoiceItem,
            RegisterInvoiceHeaderViewModel
        >
        , IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
#if INVOICE_VM_OTHER_MODEL // written against another model (an _envService environment, _invoice, _loc, DialogModel.SetButtonData): stands nowhere in this program; no callers
    public async Task<bool> OnVoidBeforeClearItemChangesTAInternalAsync(DialogModel dialog, bool isLastTransaction, Action OnVoidOnPOS, Action OnVoidCancelled)
    {
        // Voids the newest card payment on the terminal and books one negative cash row for all
        // the other payments. It returns the void result, or false when the terminal cannot void.
        async Task<bool> VoidOnPosTerminalAsync(InvoiceDto originalInvoice, InvoiceDto newInvoice, IssuedInvoiceChangeModel change, bool isLastTransaction)
        {
            if (!TerminalService.SupportsVoid)
            {
                return false;
            }

            // find the last pos payment
            InvoicePaymentDto posPayment = originalInvoice.Payments
                .Where(static f => f.AutoPayments != 0)
                .OrderByDescending(static f => f.TransactionId)
                .FirstOrDefault();

            // Every payment with a nonzero AutoPayments counts as a terminal payment. The one with
            // the highest TransactionId is taken as the last one.
            RegisterInvoicePayment? cardInsPay = null;

            List<InvoicePaymentDto> payments = new();

            if (posPayment is not null)
            {
                // Without a terminal payment the list stays empty, so no cash return row is added.
                payments = originalInvoice.Payments.Where(f => !f.Id.Equals(posPayment.Id)).ToList();
            }

            PaymentMethodDto? cashPm = CodeTableCacheService.PaymentMethods
                .FirstOrDefault(static f => f.IsCash);

            if (payments.Any())
            {
                // The counter-payment is the negated sum of the remaining payments. For example,
                // payments of 30 and 20 give a single cash row of -50. It throws if no cash
                // payment method is cached.
                RegisterInvoicePayment cashRetPay = new RegisterInvoicePayment()
                {
                    Id = GuidHelper.GetUUID(),
                    InvoiceId = newInvoice.Id,
                    PaymentMethod = cashPm?.Id ?? throw new Exception("Cash payment method not found"),
                    PaymentMethodObj = cashPm,
                    Amount = -payments.Sum(s => s.Amount),
                    AutoPayments = 0
                };
                // The row is added both to the summary and to the payment method grid, so the two
                // views stay in step.
                PaymentSummaryModel.AddRow(cashRetPay);
                PaymentMethodsModel.Rows.Add(cashRetPay);
            }

            // This is raised before the terminal call, so the caller can update its UI while the
            // void is in progress.
            OnVoidOnPOS();

            TaskCompletionSource<bool> completionSource = new TaskCompletionSource<bool>();

            // Runs once the terminal answers the void. Every path through it must end in SetResult
            // on completionSource, because the outer method awaits that task and would otherwise
            // never return.
            Action<POSTerminalResponseDto> voidResponseAction = async (POSTerminalResponseDto POSTerminalResponse) =>
            {
                // The dialog command runs first, on every response, including the early-failure
                // return.
                dialog.ExecuteCommand.Invoke(null);

                // These are substring checks on the approval code and locale text, ignoring case.
                // An approval code that is null would throw here instead of falling through.
                if (POSTerminalResponse.ApprovalCode.Contains("partner unavailable", StringComparison.OrdinalIgnoreCase) ||
                    (POSTerminalResponse.Locale.Contains("beendet", StringComparison.OrdinalIgnoreCase) &&
                     POSTerminalResponse.ApprovalCode.Contains("card removed", StringComparison.OrdinalIgnoreCase))
                    )
                {
                    // An unreachable payment partner, or a card removed while the terminal locale
                    // text contains "beendet", counts as a failed void. Nothing is logged or
                    // printed, and the terminal is not set idle on this path.
                    completionSource.SetResult(false);
                    return;
                }

                // drop slip is made only for first successfull transaction
                string? dropDocNumber = POSTerminalResponse.ResultCode == PosTerminalResultCode.Successful
                    ? POSTerminalResponse.TerminalCardslipType.Equals(TerminalCardslipType.CustomerAndMerchantReceipt)
                        ? _envService.TerminalService.GetLastMerchantSlipNumber()
                        : POSTerminalResponse.MaskedPan
                    : null;

                PaymentMethodDto posPm = _envService.CodeTableCacheService.PaymentMethods.Where(f =>
                        f.Id.Equals(posPayment?.PaymentMethod))
                    .FirstOrDefault();

                // The mockup and SIX terminal services log the transaction and finish at once,
                // with no printing and no dialog step. Every other terminal service waits for the
                // dialog button below.
                if (_envService.TerminalService is PosTerminalServiceMockup || _envService.TerminalService is PosTerminalServiceSix)
                {
                    CreateTransactionMatrixDto newTransactionMatrix;
                    // Without a masked PAN, or when card data is required, only the base fields
                    // are logged and the card number and type stay empty. The other branch adds
                    // the holder, expiry, AID, PAN, service code and card type.
                    if (cardDataRequired || POSTerminalResponse.MaskedPan == null)
                    {
                        newTransactionMatrix =
                        new CreateTransactionMatrixDto()
                        {
                            InvoiceId = newInvoice.Id,
                            InvoicePaymentId = posPayment.Id,
                            ExternalTransactionId = POSTerminalResponse.TransactionId,
                            TimTransactionId = POSTerminalResponse.TransactionId,
                            StoreId = _envService.TerminalService.StoreId,
                            PosId = _envService.TerminalService.TerminalId,
                            DocumentNumber = newInvoice.DocumentNumber,
                            FullDocumentNumber = newInvoice.FullDocumentNumber,
                            InvoiceDate = newInvoice.IssueDate,
                            PosPmDocNo = dropDocNumber,
                            PosPmExternalCode = posPm?.Code,
                            Amount = posPayment.Amount,
                            CardNumber = string.Empty,
                            CardType = string.Empty,
                            IssuingBank = POSTerminalResponse.IssuerId,
                            AcquiringBank = string.Empty,
                            GivenCredit = posPayment.Amount,
                            InvoiceType =
                                _envService.CodeTableCacheService.InvoiceTypes.Single(s => s.Id.Equals(newInvoice.InvoiceType)).Code
                        };
                    }
                    else
                    {
                        newTransactionMatrix =
                        new CreateTransactionMatrixDto()
                        {
                            InvoiceId = newInvoice.Id,
                            InvoicePaymentId = posPayment.Id,
                            ExternalTransactionId = POSTerminalResponse.TransactionId,
                            TimTransactionId = POSTerminalResponse.TransactionId,
                            StoreId = _envService.TerminalService.StoreId,
                            PosId = _envService.TerminalService.TerminalId,
                            DocumentNumber = newInvoice.DocumentNumber,
                            FullDocumentNumber = newInvoice.FullDocumentNumber,
                            InvoiceDate = newInvoice.IssueDate,
                            PosPmDocNo = dropDocNumber,
                            PosPmExternalCode = posPm?.Code,
                            Amount = posPayment.Amount,
                            CardNumber = POSTerminalResponse.MaskedPan ?? string.Empty,
                            CardType = POSTerminalResponse.AccountType ?? string.Empty,
                            IssuingBank = POSTerminalResponse.IssuerId ?? string.Empty,
                            AcquiringBank = string.Empty,
                            GivenCredit = posPayment.Amount,
                            InvoiceType =
                                _envService.CodeTableCacheService.InvoiceTypes
                                    .Single(s => s.Id.Equals(newInvoice.InvoiceType)).Code,
                            PosPmHolderName = POSTerminalResponse.CardHolderName ?? string.Empty,
                            PosPmAEC = POSTerminalResponse.ApplicationExpirationDate ?? string.Empty,
                            PosPmAID = POSTerminalResponse.ApplicationIdentifier ?? string.Empty,
                            PosPmPAN = POSTerminalResponse.PrimaryAccountNumber ?? string.Empty,
                            PosPmSC = POSTerminalResponse.ServiceCode ?? string.Empty,
                            PosPmCT = POSTerminalResponse.CardType
                        };
                    }

                    if (POSTerminalResponse.ResultCode == PosTerminalResultCode.Successful)
                    {
                        _envService.PayCenterService.PosTansactionLogCreate(newTransactionMatrix);
                    }

                    // The terminal goes back to idle before the task completes, so the caller does
                    // not resume while the terminal is still busy.
                    await _envService.TerminalService.SetPosIdle();
                    completionSource.SetResult(POSTerminalResponse.ResultCode == PosTerminalResultCode.Successful);
                }
                else
                {
                    // Deferred until the operator presses the dialog button wired up below. It
                    // prints the slips, logs the transaction on success and completes the task
                    // with the void result.
                    async Task ActionsOnVoidMessage(bool isVoid, bool cancelled, object? result)
                    {
                        SlipDto? merchantSlip = null;
                        SlipDto? customerSlip = new SlipDto { Content = POSTerminalResponse.CustomerSlip };

                        if (_envService.CommonSettings.PosSettings.UseCodePageForPayments == 1)
                        {
                            // With UseCodePageForPayments set to 1, the slip text is taken as
                            // Latin-1 bytes and converted from code page 1250 to Latin-1. It is
                            // then read back as UTF-8. GetEncoding(1250) on .NET needs the
                            // code-pages encoding provider to be registered.
                            var codepageEncoding = System.Text.Encoding.GetEncoding(1250);
                            var isoEncoding = System.Text.Encoding.Latin1;
                            string posResponse = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Convert(codepageEncoding, isoEncoding, isoEncoding.GetBytes(POSTerminalResponse.CustomerSlip)));
                            customerSlip = new SlipDto { Content = posResponse };
                        }

                        // A merchant slip exists only for the combined customer and merchant
                        // receipt type. It stays null otherwise, and that null decides between
                        // customer-only and combined printing further down.
                        if(POSTerminalResponse.TerminalCardslipType.Equals(TerminalCardslipType.CustomerAndMerchantReceipt)) 
                        {
                            merchantSlip = new SlipDto { Content = POSTerminalResponse.MerchantSlip ?? "" };
                            if (_envService.CommonSettings.PosSettings.UseCodePageForPayments == 1)
                            {
                                var codepageEncoding = System.Text.Encoding.GetEncoding(1250);
                                var isoEncoding = System.Text.Encoding.Latin1;
                                string posResponse = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Convert(codepageEncoding, isoEncoding, isoEncoding.GetBytes(POSTerminalResponse.MerchantSlip ?? "")));
                                merchantSlip = new SlipDto { Content = posResponse };
                            }
                        }

                        if (POSTerminalResponse.ResultCode == PosTerminalResultCode.Successful)
                        {
                            if (cardDataRequired || POSTerminalResponse.MaskedPan == null)
                            {
                                CreateTransactionMatrixDto newTransactionMatrix = 
                                new CreateTransactionMatrixDto()
                                    {
                                        InvoiceId = newInvoice.Id,
                                        InvoicePaymentId = posPayment.Id,
                                        ExternalTransactionId = POSTerminalResponse.TransactionId,
                                        TimTransactionId = POSTerminalResponse.TransactionId,
                                        StoreId = _envService.TerminalService.StoreId,
                                        PosId = _envService.TerminalService.TerminalId,
                                        DocumentNumber = newInvoice.DocumentNumber,
                                        FullDocumentNumber = newInvoice.FullDocumentNumber,
                                        InvoiceDate = newInvoice.IssueDate,
                                        PosPmDocNo = dropDocNumber,
                                        PosPmExternalCode = posPm?.Code,
                                        Amount = posPayment.Amount,
                                        CardNumber = string.Empty,
                                        CardType = string.Empty,
                                        IssuingBank = POSTerminalResponse.IssuerId,
                                        AcquiringBank = string.Empty,
                                        GivenCredit = posPayment.Amount,
                                        InvoiceType =
                                            _envService.CodeTableCacheService.InvoiceTypes.Single(s =>
                                                s.Id.Equals(newInvoice.InvoiceType)).Code
                                    };
                                _envService.PayCenterService.PosTansactionLogCreate(newTransactionMatrix);
                            }
                            else
                            {

                                CreateTransactionMatrixDto newTransactionMatrix = 
                                new CreateTransactionMatrixDto()
                                        {
                                            InvoiceId = newInvoice.Id,
                                            InvoicePaymentId = posPayment.Id,
                                            ExternalTransactionId = POSTerminalResponse.TransactionId,
                                            TimTransactionId = POSTerminalResponse.TransactionId,
                                            StoreId = _envService.TerminalService.StoreId,
                                            PosId = _envService.TerminalService.TerminalId,
                                            DocumentNumber = newInvoice.DocumentNumber,
                                            FullDocumentNumber = newInvoice.FullDocumentNumber,
                                            InvoiceDate = newInvoice.IssueDate,
                                            PosPmDocNo = dropDocNumber,
                                            PosPmExternalCode = posPm?.Code,
                                            Amount = posPayment.Amount,
                                            CardNumber = POSTerminalResponse.MaskedPan,
                                            CardType = POSTerminalResponse.AccountType ?? string.Empty,
                                            IssuingBank = POSTerminalResponse.IssuerId ?? string.Empty,
                                            AcquiringBank = string.Empty,
                                            GivenCredit = posPayment.Amount,
                                            InvoiceType =
                                                _envService.CodeTableCacheService.InvoiceTypes.Single(s =>
                                                    s.Id.Equals(newInvoice.InvoiceType)).Code,
                                            PosPmHolderName = POSTerminalResponse.CardHolderName ?? string.Empty,
                                            PosPmAEC = POSTerminalResponse.ApplicationExpirationDate ?? string.Empty,
                                            PosPmAID = POSTerminalResponse.ApplicationIdentifier ?? string.Empty,
                                            PosPmPAN = POSTerminalResponse.PrimaryAccountNumber ?? string.Empty,
                                            PosPmSC = POSTerminalResponse.ServiceCode ?? string.Empty,
                                            PosPmCT = POSTerminalResponse.CardType
                                        };

                                _envService.PayCenterService.PosTansactionLogCreate(newTransactionMatrix);
                            }
                            
                            // The slip number is stored on the change model passed in by the
                            // caller, so it is null whenever the response was not successful.
                            change.SlipNumber = dropDocNumber;

                            if(merchantSlip == null)
                            {
                                _envService.PrinterService.PrintPosCustomerBill(customerSlip);
                            }
                            else
                            {
                                var slips = new PosPrintSlipsDto { MerchantSlip = merchantSlip, CustomerSlip = customerSlip };
                                try
                                {
                                    // Any exception while printing the combined slips is caught
                                    // and dropped, so the transaction is still completed and the
                                    // terminal is set idle.
                                    _envService.PrinterService.PrintPosReceipt(slips);
                                }
                                catch (Exception ex)
                                {
                                }
                            }


                            await _envService.TerminalService.SetPosIdle();
                            completionSource.SetResult(true);
                            
                        }
                        else
                        {
                            // On a failed void the customer slip is still printed, and the raw
                            // report and slips are written to the debug log before the result is
                            // set to false.
                            _envService.PrinterService.PrintPosCustomerBill(customerSlip);
                            _envService.LoggerService.LogDebugMessage(POSTerminalResponse.Report, GetType());
                            _envService.LoggerService.LogDebugMessage(POSTerminalResponse.CustomerSlip, GetType());
                            if (merchantSlip is not null)
                            {
                                _envService.LoggerService.LogDebugMessage(POSTerminalResponse.MerchantSlip, GetType());
                            }
                            if (POSTerminalResponse.ResultCode != PosTerminalResultCode.Successful)
                            {
                                _envService.LoggerService.LogDebugMessage(
                                    $"{POSTerminalResponse.ResultCodeName}({POSTerminalResponse.ResultCode} - {POSTerminalResponse.ResultReason}({POSTerminalResponse.ResultReasonCode}))",
                                    GetType());
                                _envService.LoggerService.LogDebugMessage(
                                    $"{POSTerminalResponse.ResultCodeName}({POSTerminalResponse.ResultCode} - {POSTerminalResponse.ResultReason}({POSTerminalResponse.ResultReasonCode}))",
                                    GetType());
                            }

                            await _envService.TerminalService.SetPosIdle();
                            completionSource.SetResult(false);
                        }
                    }


                    // Slip numbers are refreshed before the button is armed, so anything read
                    // while the dialog is open sees current numbering.
                    await _envService.DocumentPrintService.RefreshSlipNumbers();

                    // The rest of the handling is attached to the dialog button. Until the
                    // operator clicks it, completionSource stays pending and the outer await keeps
                    // waiting.
                    await dialog.SetButtonData(async (model) =>
                    {
                        await ActionsOnVoidMessage(true, false, null!);
                        model.ExecuteCommand();
                    });

                }

            };

            // With no terminal payment nothing is sent to the terminal, and the void result is
            // false.
            if (posPayment is not null)
            {
                var task = TerminalService.VoidTransaction(
                    newInvoice.Id,
                    posPayment,
                    isLastTransaction,
                    voidResponseAction,
                    OnVoidCancelled
                );
                
                // This only awaits sending the request. The void result arrives later through
                // voidResponseAction and completionSource.
                await task;
            }
            else
            {
                completionSource.SetResult(false);
            }

            return await completionSource.Task;
        }

        // A new change model is passed in, and the boolean result is not used here.
        await VoidOnPosTerminalAsync(_invoice, (InvoiceDto) CurrentEntity, new IssuedInvoiceChangeModel(), isLastTransaction);

        PaymentMethodDto? cashPm = CodeTableCacheService.PaymentMethods
            .FirstOrDefault(static f => f.IsCash);

        if (cashPm is not null)
        {
            // The payments with AutoPayments of zero are the non-terminal ones. Their method names
            // are joined with ", " for the button text.
            List<InvoicePaymentDto> payments = _invoice.Payments.Where(static f => f.AutoPayments == 0).ToList();

            var cashId = cashPm.Id;
            var paymentMethods = string.Join(", ", payments.Select(s => _envService.CodeTableCacheService.PaymentMethods
                .Where(f => f.Id.Equals(s.PaymentMethod))
                .Select(s => s.Name)));
            // Only the dialog button whose payment method is cash is relabelled to list the
            // original payment methods.
            await dialog.SetButtonData((btn) => { btn.Text = _loc.GetInvoicesInvoiceVoidOriginalPaymentMethod(paymentMethods); },
                f => f.PaymentMethod.Equals(cashId));
        }

        // The method always returns false; the void outcome stays inside the local function.
        return false;
    }
#endif
}
