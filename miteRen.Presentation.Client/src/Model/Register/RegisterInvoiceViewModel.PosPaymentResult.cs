/*
 * Turns the finished reply of a card terminal into invoice state and reports how the payment ended
 * through one of two callbacks. For a Lannezo reply, a "Success" result is matched to a card
 * payment method and becomes a RegisterInvoicePayment. Its customer and cashier receipts and a
 * terminal log are stored on the Document before the finish callback runs and further payments are
 * locked. Every other Lannezo outcome, including a missing reply, ends in the cancel callback. The
 * SIX TimApi overload only records the error in a terminal log and cancels, and a last method asks
 * the user through a dialog how a void should connect to the POS.
 */
using miteRen.Common.Constants;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Utils;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;
using miteRen.Logger;
using miteRen.Presentation.Client.Shared.Components.Register;
using SIX.TimApi;
using System.Globalization;
using System.Text.Json;
using miteRen.Common.Models.Lannezo.Response;
using miteRen.Common.Models.Lannezo.Request;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    #region Payment

    /// <summary>
    /// At most one of the two callbacks runs per call, never both: the finish callback only after a
    /// "Success" result, the cancel callback for a null reply or any other result, and the catch
    /// block chooses one when an exception strikes before either has run.
    /// </summary>
    public async Task ProcessFinishedPosPaymentResultAsync(
        LannezoResponse? response,
        string request,
        Action<RegisterInvoicePayment?> onPaymentsFinishedCallback,
        Action onPaymentsCancelledCallback)
    {
        // After an exception, unless a callback already ran, the built payment is handed over,
        // or else the cancel callback is invoked.
        var paymentResolved = false;
        RegisterInvoicePayment? pendingPayment = null;
        try
        {
            if (response is not null)
            {
                // Shows the processing message on the terminal service while the reply is turned
                // into a payment and a log.
                TerminalService.LastMessage = Loc.GetPosHardwarePosTerminalProcessing();

                // When ReceiptDate is missing or does not match the format, the date falls back
                // to DateTimeOffset.MinValue.
                DateTimeOffset.TryParseExact(
                    response.SaleToPOIResponse.PaymentResponse?.PaymentResult.ProprietaryTags.ReceiptDate ?? string.Empty,
                    "yyyy-MM-dd'T'HH:mm:ss.fffK",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var responseDate
                );


                // Reply fields fall back to 0 or an empty string when PaymentResponse or the field
                // is missing, Slip joins the CustomerReceipt lines with newlines, and PosResponse
                // keeps the whole reply as JSON. DateTime holds the parsed receipt time in UTC, so
                // 10:15:30.123+02:00 is stored as 08:15:30.123, while When is the local clock at
                // processing.
                var log = new InvoiceLannezoPosTerminalLogDto
                {
                    Id = GuidHelper.GetUUID(),
                    Amount = response.SaleToPOIResponse.PaymentResponse?.PaymentResult.AmountsResp.AuthorizedAmount ?? 0,
                    InvoiceId = Document.Id,
                    PosRequest = request ?? string.Empty,
                    DateTime = responseDate.UtcDateTime,

                    TerminalId = response.SaleToPOIResponse.PaymentResponse?.PaymentResult.ProprietaryTags.TerminalId ?? string.Empty,
                    CardName = response.SaleToPOIResponse.PaymentResponse?.PaymentResult.ProprietaryTags.Brand ?? string.Empty,
                    TransactionId = response.SaleToPOIResponse.PaymentResponse?.POIData.POITransactionID.TransactionId ?? string.Empty,

                    When = DateTime.Now,
                    PaymentVoid = Document.VoidStatus == InvoiceVoidStatus.NotVoided ? "PLACILO" : "STORNO",
                    Slip = string.Join(Environment.NewLine, response.SaleToPOIResponse.PaymentResponse?.PaymentReceipt.FirstOrDefault(f => f.DocumentQualifier.Equals("CustomerReceipt"))?.OutputContent.OutputText.Select(s => s.Text).ToList() ?? []),
                    Cashier = LoginService.CurrentCashier?.Id ?? string.Empty,
                    Error = response.SaleToPOIResponse.PaymentResponse?.Response.ErrorCondition ?? string.Empty,
                    PosResponse = JsonSerializer.Serialize(response),
                    ReferenceId = response.SaleToPOIResponse.PaymentResponse?.PaymentResult.ProprietaryTags.SequenceNumber ?? string.Empty,
                };

                // string.Equals here is ordinal and case-sensitive; a null PaymentResponse counts
                // as not successful, while a null Result throws and the catch block then cancels,
                // since no payment exists yet.
                if (response.SaleToPOIResponse.PaymentResponse?.Response.Result.Equals("Success") ?? false)
                {
                    // This looks for a card method whose PosConnectionKeywords list holds the
                    // reply's card brand, as the other terminals match cards. The first match wins.
                    var paymentMethod = CodeTableCacheService.PaymentMethods.FirstOrDefault(f =>
                        f.Type == PaymentMethodType.Card &&
                        f.PosConnectionKeywords.Split(';').Contains(response.SaleToPOIResponse.PaymentResponse?.PaymentResult.ProprietaryTags.Brand ?? string.Empty)
                    );

                    if (paymentMethod is null)
                    {
                        // If no card method matches, this uses the configured Lannezo default
                        // method id. A null setting is compared as an empty string, so it only
                        // matches a method whose Id is empty.
                        var defaultCard = CommonParameters.LannezoDefaultCard;
                        paymentMethod = CodeTableCacheService.PaymentMethods.FirstOrDefault(f => f.Id == (defaultCard ?? string.Empty));
                    }

                    // Because pendingPayment is set here, an exception from the slip, log or
                    // refresh steps below still hands this payment to the finish callback through
                    // the catch block, unless that callback already ran. With no method found,
                    // PaymentMethodObj becomes a new non-cash method with Id "-1" named POS, while
                    // PaymentMethod is "0".
                    RegisterInvoicePayment? payment = pendingPayment = new RegisterInvoicePayment
                    {
                        Id = GuidHelper.GetUUID(),
                        Amount = response.SaleToPOIResponse.PaymentResponse?.PaymentResult.AmountsResp.AuthorizedAmount ?? 0,
                        InvoiceId = Document.Id,
                        PaymentMethodObj = paymentMethod ?? new PaymentMethodDto()
                        {
                            Id = "-1",
                            IsCash = false,
                            Name = "POS"
                        },
                        PaymentMethod = paymentMethod?.Id ?? "0",
                        AutoPayments = 1,
                        TerminalId = response.SaleToPOIResponse.PaymentResponse?.PaymentResult.ProprietaryTags.TerminalId ?? string.Empty,
                        RefferenceId = response.SaleToPOIResponse.PaymentResponse?.PaymentResult.ProprietaryTags.SequenceNumber ?? string.Empty,
                        TransactionId = response.SaleToPOIResponse.PaymentResponse?.POIData.POITransactionID.TransactionId ?? string.Empty,
                        CardNumber = response.SaleToPOIResponse.PaymentResponse?.PaymentResult.PaymentInstrumentData.CardData.MaskedPan ?? string.Empty,
                    };

                    // TerminalSlip collects every customer receipt of the invoice: the first is
                    // stored as plain text, and from the second on the field holds a JSON array of
                    // strings. For example, stored "A" plus new receipt "B" becomes ["A","B"], and
                    // a later "C" gives ["A","B","C"].
                    if (!string.IsNullOrEmpty(Document.TerminalSlip))
                    {
                        List<string>? terminalSlip = new List<string>();

                        // Text starting with "{" or "[" is read as an already serialized list; any
                        // other text is taken as a single earlier plain receipt.
                        if (Document.TerminalSlip.StartsWith("{") || Document.TerminalSlip.StartsWith("["))
                        {
                            terminalSlip = JsonSerializer.Deserialize<List<string>>(Document.TerminalSlip);
                            if (terminalSlip is null)
                            {
                                terminalSlip = new List<string>();
                            }
                        }
                        else
                        {
                            terminalSlip = new List<string>
                            {
                                Document.TerminalSlip
                            };
                        }

                        terminalSlip?.Add(string.Join(Environment.NewLine, response.SaleToPOIResponse.PaymentResponse?.PaymentReceipt.FirstOrDefault(f => f.DocumentQualifier.Equals("CustomerReceipt"))?.OutputContent.OutputText.Select(s => s.Text).ToList() ?? []));

                        Document.TerminalSlip = JsonSerializer.Serialize(terminalSlip);
                    }
                    else
                    {
                        Document.TerminalSlip = string.Join(Environment.NewLine, response.SaleToPOIResponse.PaymentResponse?.PaymentReceipt.FirstOrDefault(f => f.DocumentQualifier.Equals("CustomerReceipt"))?.OutputContent.OutputText.Select(s => s.Text).ToList() ?? []);
                    }

                    // Unlike TerminalSlip, the merchant slip is overwritten, so it keeps only the
                    // CashierReceipt lines of the latest successful reply, or an empty string when
                    // that reply has none.
                    Document.PosTerminalMerchantSlip = string.Join(Environment.NewLine, response.SaleToPOIResponse.PaymentResponse?.PaymentReceipt.FirstOrDefault(f => f.DocumentQualifier.Equals("CashierReceipt"))?.OutputContent.OutputText.Select(s => s.Text).ToList() ?? []);

                    // In this method the log is added to the Document's list and saved through
                    // InvoiceService only for a successful reply.
                    Document.LannezoPosTerminalLogs.Add(log);
                    await InvoiceService.AddInvoiceTerminalLog(Document, log);

                    // The flag is set before the callback so that an exception thrown by the
                    // callback itself, or by the lock and refresh steps below, does not make the
                    // catch block run a second callback.
                    paymentResolved = true;
                    onPaymentsFinishedCallback(payment);
                    // Payments are locked only after the finish callback has run, and the
                    // payment-options state is then refreshed; with no navigation container the
                    // await completes at once.
                    InvoicePaymentLocked = true;
                    await (RegisterNavigationContainer?.RegisterNavigationPaymentOptionsState.Refresh() ?? Task.CompletedTask);
                }
                else
                {
                    paymentResolved = true;
                    onPaymentsCancelledCallback();
                }
            }
            else
            {
                // A null reply is handled like a failed one and ends in the cancel callback.
                var now = DateTimeOffset.MinValue;

                var log = new InvoiceLannezoPosTerminalLogDto
                {
                    Id = GuidHelper.GetUUID(),
                    InvoiceId = Document.Id,
                    PosRequest = request ?? string.Empty,
                    DateTime = now.UtcDateTime,
                    When = DateTime.Now,
                    PaymentVoid = Document.VoidStatus == InvoiceVoidStatus.NotVoided ? "PLACILO" : "STORNO",
                };

                paymentResolved = true;
                onPaymentsCancelledCallback();
            }
        }
        catch (Exception exception)
        {
            // The exception text is shown with an empty title, and the box is awaited before a
            // callback is chosen.
            await DialogService.ShowMessageBox(string.Empty, exception.Message);
            if (!paymentResolved)
            {
                if (pendingPayment != null)
                {
                    onPaymentsFinishedCallback(pendingPayment);
                }
                else
                {
                    onPaymentsCancelledCallback();
                }
            }
        }
    }

    /// <summary>
    /// Handles a SIX TimApi terminal error: there is no success path, so the cancel callback is the
    /// only outcome. Exceptions are not caught here, so if GetSettings or the log save throws, the
    /// exception reaches the caller and the cancel callback is not reached.
    /// </summary>
    public async Task ProcessFinishedPosPaymentResultAsync(
        TimException? response,
        string request,
        Action onPaymentsCancelledCallback)
    {
        // The settings supply only the TerminalId; null settings leave it empty.
        var settings = await TerminalService.GetSettings();

        // This log carries no amount, card, reference or transaction data. ErrorId is the
        // exception's HResult as decimal text and Error is its message; with a null exception both
        // are empty and PosResponse is the JSON text null.
        var log = new InvoiceSIXPaymentsPosTerminalLogDto
        {
            Id = GuidHelper.GetUUID(),
            Amount = 0,
            InvoiceId = Document.Id,
            PosRequest = request ?? string.Empty,
            PosResponse = JsonSerializer.Serialize(response),
            DateTime = DateTime.Now,
            DeviceId = CurrentPosDevice.Id,
            TerminalId = settings?.TerminalId ?? string.Empty,
            CardName = string.Empty,
            ReferenceId = string.Empty,
            TransactionId = string.Empty,
            ErrorId = response?.HResult.ToString() ?? string.Empty,
            Error = response?.Message ?? string.Empty,
            When = DateTime.Now,
            PaymentVoid = string.Empty,
            CashierId = LoginService.CurrentCashier?.Id ?? string.Empty,
            Cashier = LoginService.CurrentCashier?.Name ?? string.Empty,
        };

        Document.SIXPaymentsPosTerminalLogs.Add(log);
        await InvoiceService.AddInvoiceTerminalLog(Document, log);

        onPaymentsCancelledCallback();
    }
    #endregion

    #region Void

    /// <summary>
    /// Shows the void connection dialog, passing showNoneOption to its content, and returns the
    /// chosen VoidConnectionType only when the dialog was not cancelled and its data has that type;
    /// in every other case it returns null.
    /// </summary>
    public async Task<VoidConnectionType?> ShowDialogForVoidPosItemSelect(bool showNoneOption = false)
    {
        var result = await DialogService
            .Show<InvoiceVoidConnectionTypeDialogContent>(Loc.GetDialogsInvoiceConnectTitle(), o =>
            {
                o.Add("ShowNoneOption", showNoneOption);
            }, o =>
            {
                o.AddConfirmCancelButton();
            }).Result;

        // A null result passes the button check, but the pattern on Data then fails, so null is
        // still returned, as it is for a confirmed dialog without data.
        if (result?.BtnId?.ButtonId != SDialogButtonId.Cancel && result?.Data is VoidConnectionType selectedConnectionType)
        {
            return selectedConnectionType;
        }

        return null;
    }
    #endregion
}
