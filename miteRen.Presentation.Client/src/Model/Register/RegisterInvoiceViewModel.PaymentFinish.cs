using AutoMapper;
using SIX.TimApi;
using System.Linq.Expressions;
using System.Text.Json;
using Dratetia.ePay.Messages;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models.Lannezo.Response;
using miteRen.Common.Utils;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Utilities;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>
    , IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
#if INVOICE_VM_OTHER_MODEL // written against another model (App.Document, App.TerminalService, newInvoice, cardInsPay, completionSource, POSTerminalResponse.Response/PaymentMethod): none stands in this program; no callers
    /// <summary>
    /// Final steps of invoice payment
    /// </summary>
    private async Task FinishInPayment(POSTerminalResponse posPayment)
    {
        // add cash to amount of card
        if (posPayment.Success && posPayment.Response is TransactionResponse info)
        {
            // The SIX branch is taken only on success. A failed SIX response matches none of the
            // branches, leaves cardInsPay unset and ends up in the error dialog below, while the
            // other terminals build a row even on failure.
            cardInsPay = new RegisterInvoicePayment
            {
                Id = GuidHelper.GetUUID(),
                InvoiceId = newInvoice.Id,
                PaymentMethod = posPayment?.PaymentMethod ?? string.Empty,
                PaymentMethodObj = App.CodeTableCacheService.PaymentMethods.FirstOrDefault(f => f.Id.Equals(posPayment?.PaymentMethod)),
                Amount = info == null ? new decimal?() : info.Amount != null ? -info.Amount.DecValue : null,
                AutoPayments = posPayment?.AutoPayments ?? 0,
                CardNumber = posPayment?.CardNumber ?? string.Empty,
                EcrId = posPayment?.EcrId ?? string.Empty,
                RefferenceId = info?.TransactionInformation?.TransSeq ?? string.Empty,
                TerminalId = posPayment?.TerminalId ?? string.Empty,
                TransactionId = info?.TransactionInformation?.TransRef ?? string.Empty
            };
        }
        else if (posPayment.Response is global::miteRen.Device.Common.Model.POSTerminalResponse globalPayment)
        {
            cardInsPay = new RegisterInvoicePayment
            {
                Id = GuidHelper.GetUUID(),
                InvoiceId = newInvoice.Id,
                PaymentMethod = posPayment.PaymentMethod,
                PaymentMethodObj = App.CodeTableCacheService.PaymentMethods.FirstOrDefault(f => f.Id.Equals(posPayment.PaymentMethod)),
                Amount = -POSTerminalHelper.GetTransactionAmount(globalPayment.TransactionAmount1),
                AutoPayments = posPayment.AutoPayments,
                CardNumber = posPayment.CardNumber,
                EcrId = posPayment.EcrId,
                RefferenceId = globalPayment.AuthorizationCode,
                TransactionId = globalPayment.TransactionNumber,
                TerminalId = posPayment.TerminalId
            };
        }
        else if (posPayment.Response is LannezoResponse lannezoResponse)
        {
            cardInsPay = new RegisterInvoicePayment
            {
                Id = GuidHelper.GetUUID(),
                InvoiceId = newInvoice.Id,
                PaymentMethod = posPayment.PaymentMethod,
                PaymentMethodObj = App.CodeTableCacheService.PaymentMethods.FirstOrDefault(f => f.Id.Equals(posPayment.PaymentMethod)),
                Amount = posPayment.Amount == null ? null : -posPayment.Amount.GetValueOrDefault(),
                AutoPayments = posPayment.AutoPayments,
                CardNumber = posPayment.CardNumber,
                EcrId = posPayment.EcrId,
                TransactionId = lannezoResponse.SaleToPOIResponse.PaymentResponse?.POIData.POITransactionID.TransactionId ??
                lannezoResponse.SaleToPOIResponse.ReversalResponse?.POIData.POITransactionID.TransactionId ?? string.Empty,
                TerminalId = posPayment.TerminalId
            };
        }
        else if (posPayment.Response is ePayTrRsp monriPayment)
        {
            cardInsPay = new RegisterInvoicePayment
            {
                Id = GuidHelper.GetUUID(),
                InvoiceId = newInvoice.Id,
                PaymentMethod = posPayment.PaymentMethod,
                PaymentMethodObj = App.CodeTableCacheService.PaymentMethods.FirstOrDefault(f => f.Id.Equals(posPayment.PaymentMethod)),
                Amount = posPayment.Amount == null ? null : -posPayment.Amount.GetValueOrDefault(),
                AutoPayments = posPayment.AutoPayments,
                CardNumber = posPayment.CardNumber,
                EcrId = posPayment.EcrId,
                TransactionId = monriPayment.ApprovalCode,
                TerminalId = posPayment.TerminalId
            };
        }

        // cardInsPay is a field, so it may still hold a row from an earlier call when no branch
        // above matched.
        if (cardInsPay != null)
        {
            App.PaymentSummaryModel.AddRow(cardInsPay);
            App.PaymentMethodsModel.Rows.Add(cardInsPay);

            // The log branches test the POSTerminal value as well as the response type, so a
            // response whose flag does not match gets a payment row but no log entry.
            if (posPayment.POSTerminal == POSTerminal.SIX && posPayment.Response is TransactionResponse transactionRes)
            {
                // This branch reads the terminal id from the device settings, not from the
                // response, and uses an empty string when no settings are returned.
                var dev = await App.TerminalService.GetSettings();

                var log = new InvoiceSIXPaymentsPosTerminalLogDto
                {
                    Id = GuidHelper.GetUUID(),
                    Amount = transactionRes.Amount?.DecValue,
                    InvoiceId = App.Document.Id ?? string.Empty,
                    PosRequest = JsonSerializer.Serialize(posPayment.Request) ?? string.Empty,
                    PosResponse = JsonSerializer.Serialize(transactionRes) ?? string.Empty,
                    DateTime = transactionRes.TransactionInformation?.TimeStamp,
                    DeviceId = App.CurrentPosDevice.ElectronicDeviceID ?? string.Empty,
                    TerminalId = dev?.TerminalId ?? string.Empty,
                    CardName = transactionRes.CardData?.BrandName ?? string.Empty,
                    ReferenceId = transactionRes.TransactionInformation?.TransSeq ?? string.Empty,
                    TransactionId = transactionRes.TransactionInformation?.SixTrxRefNum ?? string.Empty,
                    ErrorId = string.Empty,
                    When = DateTime.Now,
                    PaymentVoid = App.Document.VoidStatus == InvoiceVoidStatus.NotVoided ? "PLACILO" : "STORNO",
                    Slip = transactionRes.PrintData?.CardholderReceipt ?? string.Empty,
                    MerchantSlip = transactionRes.PrintData?.MerchantReceipt ?? string.Empty,
                    AutorizationCode = transactionRes.TransactionInformation?.AuthCode ?? string.Empty,
                    CashierId = App.LoginService.CurrentCashier?.Id ?? string.Empty,
                    Cashier = App.LoginService.CurrentCashier?.Name ?? string.Empty,
                };

                // The SIX log is also persisted right away through the invoice service, unlike the
                // other terminal logs, which are only added to the invoice collections.
                newInvoice.SIXPaymentsPosTerminalLogs.Add(log);

                await App.InvoiceService.AddInvoiceTerminalLog(App.Document, log);
            }
            else if (posPayment.POSTerminal == POSTerminal.Global && posPayment.Response is global::miteRen.Device.Common.Model.POSTerminalResponse globalRes)
            {
                App.TerminalService.LastMessage = App.Loc.GetPosHardwarePosTerminalProcessing();

                var log = new InvoicePosTerminalLogDto()
                {
                    Id = GuidHelper.GetUUID(),
                    Amount = POSTerminalHelper.GetTransactionAmount(globalRes.TransactionAmount1),
                    InvoiceId = App.Document.Id,
                    PosRequest = (posPayment.Request)?.ToString() ?? string.Empty,
                    DateTime = POSTerminalHelper.GetDateTime(globalRes.TransactionDate, globalRes.TransactionTime),
                    DeviceId = globalRes.TerminalID,
                    TerminalId = globalRes.TerminalID,
                    CardName = globalRes.CompanyName,
                    RefferenceId = globalRes.AuthorizationCode,
                    TransactionId = globalRes.TransactionNumber,
                    ErrorId = globalRes.LocalErrorId.ToString() ?? string.Empty,
                    When = DateTime.Now,
                    PaymentVoid = App.Document.VoidStatus == InvoiceVoidStatus.NotVoided ? "PLACILO" : "STORNO",
                    Slip = JsonSerializer.Serialize(globalRes)
                };

                newInvoice.PosTerminalLogs.Add(log);
            }
            else if (posPayment.POSTerminal == POSTerminal.Lannezo && posPayment.Response is global::miteRen.Common.Models.Lannezo.Response.LannezoResponse b)
            {
                App.TerminalService.LastMessage = App.Loc.GetPosHardwarePosTerminalProcessing();

                var paymentResponse = b.SaleToPOIResponse.PaymentResponse;
                var reversalResponse = b.SaleToPOIResponse.ReversalResponse;

                var log = new InvoiceLannezoPosTerminalLogDto()
                {
                    Id = GuidHelper.GetUUID(),
                    Amount = -(paymentResponse?.PaymentResult.AmountsResp.AuthorizedAmount ?? posPayment?.Amount ?? 0),
                    InvoiceId = App.Document.Id,
                    PosRequest = (posPayment.Request)?.ToString() ?? string.Empty,
                    PosResponse = System.Text.Json.JsonSerializer.Serialize(b),
                    DateTime = DateTimeOffset.TryParse(paymentResponse?.POIData.POITransactionID.TimeStamp ?? reversalResponse?.POIData.POITransactionID.TimeStamp ?? string.Empty, out var dt) ? dt.UtcDateTime : null,
                    TerminalId = paymentResponse?.PaymentResult.ProprietaryTags.TerminalId ?? posPayment?.TerminalId,
                    CardName = paymentResponse?.PaymentResult.ProprietaryTags.Brand ?? string.Empty,
                    TransactionId = paymentResponse?.POIData.POITransactionID.TransactionId ?? reversalResponse?.POIData.POITransactionID.TransactionId ?? string.Empty,
                    ReferenceId = paymentResponse?.PaymentResult.ProprietaryTags.SequenceNumber ?? string.Empty,
                    When = DateTime.Now,
                    PaymentVoid = App.Document.VoidStatus == InvoiceVoidStatus.NotVoided ? "PLACILO" : "STORNO",
                    Slip = String.Join(Environment.NewLine, paymentResponse?.PaymentReceipt.FirstOrDefault(f => f.DocumentQualifier.Equals("CustomerReceipt"))?.OutputContent.OutputText.Select(s => s.Text) ?? Array.Empty<string>()),
                    MerchantSlip = String.Join(Environment.NewLine, paymentResponse?.PaymentReceipt.FirstOrDefault(f => f.DocumentQualifier.Equals("CashierReceipt"))?.OutputContent.OutputText.Select(s => s.Text) ?? Array.Empty<string>()),
                    Error = paymentResponse?.Response.AdditionalResponse ?? reversalResponse?.Response.AdditionalResponse ?? string.Empty
                };

                newInvoice.LannezoPosTerminalLogs.Add(log);
            }
            else if (posPayment.POSTerminal == POSTerminal.Monri && posPayment.Response is ePayTrRsp ms)
            {
                App.TerminalService.LastMessage = App.Loc.GetPosHardwarePosTerminalProcessing();

                InvoiceMonriPosTerminalLogDto log = App.Mapper.Map<InvoiceMonriPosTerminalLogDto>(ms);

                newInvoice.MonriPosTerminalLogs.Add(log);

                // The slip fields are fixed-width strings built from the mapped log. Examples are
                // a two-digit type, a six-digit invoice number, a four-digit batch number, and the
                // date and time formatted as yyMMdd and HHmmss in the invariant culture.
                var slipDto = new SlipDto
                {
                    Identifier = log.Id,
                    TerminalID = log.TerminalId,
                    SourceID = "00",
                    SequentialNumber = log.AuthorizationSequence,
                    TransactionType = log.Type.ToString("D2"),
                    TransactionFlag = "01",
                    TransactionNumber = log.InvoiceNumber.ToString("D6"),
                    BatchNumber = log.BatchNumber.ToString("D4"),
                    TransactionDate = log.TransactionDate.ToString("yyMMdd", System.Globalization.CultureInfo.InvariantCulture),
                    TransactionTime = log.TransactionDate.ToString("HHmmss", System.Globalization.CultureInfo.InvariantCulture),
                    TransactionAmount1 = SlipDto.FormatAmount(log.RequestedAmount),
                    TransactionAmount2 = SlipDto.FormatAmount(log.AuthorizedAmount),
                    AmountExponent = "+0",
                    AmountCurrency = SlipDto.MapCurrencyLabelToIsoNumeric(log.CurrencyLabel),
                    CardDataSource = log.ContactlessDevice ? "C" : string.Empty,
                    CardNumber = log.PAN,
                    ExpirationDate = log.CardExpirationDate,
                    AuthorizationCode = log.ApprovalCode,
                    TIDNumber = log.HostLogicalId,
                    MIDNumber = log.MID,
                    CompanyName = log.CardName,
                    DisplayMessage = !string.IsNullOrWhiteSpace(log.AuthorizationMessage) ? log.AuthorizationMessage : log.AuthorizationResultCodeString,
                    SignatureLinePrintFlag = log.PrintAuthorizationResultCode ? "1" : "0",
                    AcquirerName = log.AcquirerName,
                    FullResponseCode = log.AcquirerResponseCode,
                    TransactionStatus = log.Status,
                    PINBlock = log.PinBlock,
                    CardholderName = log.AdditionalCardInfo,
                    RRN = log.ReferenceNumber,
                    PINFlag = "0",
                    AvailableBalance = log.AccountBalance is null ? string.Empty : SlipDto.FormatAmount((long)log.AccountBalance),
                    FormattedTextToPrint = log.AcquirerTicketText,
                    DCCAmount = log.CashbackAmount is null ? "000000000000" : SlipDto.FormatAmount((long)log.CashbackAmount),
                    LocalErrorId = null
                };

                var dev = await App.TerminalService.GetSettings();
                // When no settings are returned, a default settings object supplies the
                // PrintWithMiteRen value.
                slipDto.LocalPrint = (dev ?? new PosHardwarePosTerminalSettings()).PrintWithMiteRen;

                // ResponseAsString is built from the slipDto, so it must be set after LocalPrint
                // and all the other fields.
                slipDto.ResponseAsString = SlipDto.BuildResponseAsString(slipDto);

                // The slip is wrapped as a JSON array holding one element. The terminal slip and
                // the merchant slip get the same content.
                App.Document.TerminalSlip = "[" + JsonSerializer.Serialize(slipDto) + "]";

                App.Document.PosTerminalMerchantSlip = "[" + JsonSerializer.Serialize(slipDto) + "]";
            }

            if (posPayment.Success)
            {
                // This runs before the remainder check, so a successful payment with no cash
                // method in the code table throws even when no cash row would be added.
                var defaultPaymentMethodId = App.CodeTableCacheService.PaymentMethods
                    .Where(f => f.IsCash)
                    .Select(f => f.Id).FirstOrDefault() ?? throw new Exception("Cash payment method not found");

                // Add remaining amount to fully pay invoice. Add it to default "Cash" payment method
                if (newInvoice.Payments.Any(f => f.AutoPayments == 0))
                {
                    App.CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(defaultPaymentMethodId, out var pm);
                    var z = new RegisterInvoicePayment
                    {
                        Id = GuidHelper.GetUUID(),
                        InvoiceId = newInvoice.Id,
                        PaymentMethod = defaultPaymentMethodId,
                        PaymentMethodObj = pm,
                        Amount = -newInvoice.Payments.Where(f => f.AutoPayments == 0).Sum(f => f.Amount)
                    };

                    App.PaymentSummaryModel.AddRow(z);
                    // The top-up row is added after the card row, so the card payment is already
                    // part of the payment models when the remainder is computed.
                    App.PaymentMethodsModel.Rows.Add(z);
                }

                // The task completes with true only after finalization, so anything awaiting it
                // sees the document as already finalized.
                await PerformFinalizeDocument(change);
                completionSource.TrySetResult(true);
            }
            else
            {
                // A row built from a failed response has already been added to the payment models
                // above, and it stays there.
                completionSource.TrySetResult(false);
            }
        }
        else
        {
            await App.DialogProxyService.ShowMessageBox(App.CommonLoc.GetCommonTextError(), App.Loc.GetInvoicesPOSTerminalVoidError(), "OK");
            completionSource.TrySetResult(false); // We do not want to finish document if POSTermnial payment failed.
        }
    }
#endif
}
