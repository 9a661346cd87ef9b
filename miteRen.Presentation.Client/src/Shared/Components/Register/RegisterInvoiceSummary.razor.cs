/*
 * Code-behind for a Blazor component that lists the payments on a register invoice and lets the
 * user remove them. Payments with a non-zero AutoPayments value must first be voided through the
 * injected POS terminal service. Each terminal response is turned into a log entry that is added
 * to the invoice document and saved through the invoice service. Only a successful void removes
 * the row, notifies the parent through OnPaymentRemoved and recomputes the invoice's payment lock.
 * InsertPayment and ResetPrice create the summary view model if none was supplied, so they can be
 * called before any payment exists.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Utilities;
using miteRen.Presentation.Client.Model.Register;
using Telerik.FontIcons;
using System.Text.Json;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Services.PosTerminal;
using SIX.TimApi;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public partial class RegisterInvoiceSummary
    {
        /// <summary>
        /// Optional width, copied into TableWidth once during initialization.
        /// </summary>
        [Parameter]
        public string? Width { get; set; }

        [Parameter]
        public string? Currency { get; set; } = "€";

        /// <summary>
        /// Holds the payment rows and the price; it can stay null until InsertPayment or ResetPrice
        /// creates one.
        /// </summary>
        [Parameter]
        public RegisterInvoiceSummaryViewModel? ViewModel { get; set; }

        /// <summary>
        /// Cascaded invoice state that supplies the document, the services, the current cashier and
        /// the payment lock flag. The terminal path dereferences it and its Document with the
        /// null-forgiving operator.
        /// </summary>
        [CascadingParameter]
        public RegisterInvoiceViewModel? InvoiceViewModel { get; set; }

        /// <summary>
        /// Invoked with the id of a payment after its row has been removed from ViewModel.
        /// </summary>
        [Parameter]
        public EventCallback<string> OnPaymentRemoved { get; set; }

        [Inject]
        private ISDialogService DialogService { get; set; } = default!;

        [Inject]
        private IPosTerminalService PosTerminalService { get; set; } = default!;

        [Inject]
        private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc { get; set; } = default!;

        [Inject]
        private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer loc { get; set; } = default!;

        /// <summary>
        /// Defaults to 400px and is overwritten only in OnInitialized, so a Width that changes
        /// later does not reach it.
        /// </summary>
        public string TableWidth { get; set; } = "400px";

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // OnInitialized runs once per component instance, so Width is read only at that point.
            if (Width != null)
            {
                TableWidth = Width;
            }
        }

        public async Task RemovePayment(string id)
        {
            if (ViewModel != null)
            {
                var payment = ViewModel.GetById(id);

                // A non-zero AutoPayments marks a payment taken through the terminal, which must
                // be voided there first. An id with no matching payment also falls to the
                // direct-removal branch.
                if (payment != null && payment.AutoPayments != 0)
                {
                    // If the terminal cannot void, the payment stays in the list and an error box
                    // is shown instead.
                    if (PosTerminalService.SupportsVoid)
                    {
                        // The first callback receives the terminal result. It logs the result
                        // whatever its outcome and then acts on response.Success.
                        await PosTerminalService.VoidTransaction(
                            InvoiceViewModel!.Document!.Id,
                            payment,
                            true,
                            async response =>
                            {
                                // The runtime type of the response selects the log shape: a SIX
                                // TransactionResponse or a POSTerminalResponse. Any other type is
                                // not logged, but the Success handling below still runs.
                                var responseContent = response.Response;

                                if(responseContent is TransactionResponse transactionResponse)
                                {
                                    // Settings are read only to fill TerminalId; null settings
                                    // leave it empty.
                                    var settings = await PosTerminalService.GetSettings();

                                    var log = new InvoiceSIXPaymentsPosTerminalLogDto()
                                    {
                                        Id = GuidHelper.GetUUID(),
                                        Amount = transactionResponse.Amount.DecValue,
                                        InvoiceId = InvoiceViewModel!.Document!.Id ?? string.Empty,
                                        PosRequest = JsonSerializer.Serialize(response.Request) ?? string.Empty,
                                        PosResponse = JsonSerializer.Serialize(transactionResponse) ?? string.Empty,
                                        DateTime = transactionResponse.TransactionInformation.TimeStamp,
                                        DeviceId = InvoiceViewModel!.PosContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty,
                                        TerminalId = settings?.TerminalId ?? string.Empty,
                                        CardName = transactionResponse.CardData?.BrandName ?? string.Empty,
                                        ReferenceId = transactionResponse.TransactionInformation.TransSeq ?? string.Empty,
                                        TransactionId = transactionResponse.TransactionInformation.SixTrxRefNum ?? string.Empty,
                                        ErrorId = string.Empty,
                                        When = DateTime.Now,
                                        PaymentVoid = "STORNO",
                                        Slip = transactionResponse.PrintData.CardholderReceipt ?? string.Empty,
                                        MerchantSlip = transactionResponse.PrintData.MerchantReceipt ?? string.Empty,
                                        AutorizationCode = transactionResponse.TransactionInformation.AuthCode ?? string.Empty,
                                        CashierId = InvoiceViewModel!.LoginService.CurrentCashier?.Id ?? string.Empty,
                                        Cashier = InvoiceViewModel!.LoginService.CurrentCashier?.Name ?? string.Empty,
                                    };

                                    // The log is added to the in-memory document before it is
                                    // persisted, and the persist result is discarded.
                                    InvoiceViewModel!.Document!.SIXPaymentsPosTerminalLogs.Add(log);

                                    _ = await InvoiceViewModel!.InvoiceService.AddInvoiceTerminalLog(InvoiceViewModel!.Document, log);
                                }
                                else if (responseContent is POSTerminalResponse terminalResponse)
                                {
                                    // Updates the status text the terminal service exposes while
                                    // this response is processed.
                                    PosTerminalService.LastMessage = loc.GetPosHardwarePosTerminalProcessing();

                                    var log = new InvoicePosTerminalLogDto()
                                    {
                                        Id = GuidHelper.GetUUID(),
                                        Amount = POSTerminalHelper.GetTransactionAmount(terminalResponse.TransactionAmount1),
                                        InvoiceId = InvoiceViewModel.Document!.Id,
                                        PosRequest = response.Request?.ToString() ?? string.Empty,
                                        DateTime = POSTerminalHelper.GetDateTime(terminalResponse.TransactionDate, terminalResponse.TransactionTime),
                                        DeviceId = terminalResponse.TerminalID,
                                        TerminalId = terminalResponse.TerminalID,
                                        CardName = terminalResponse.CompanyName,
                                        RefferenceId = terminalResponse.AuthorizationCode,
                                        TransactionId = terminalResponse.TransactionNumber,
                                        ErrorId = terminalResponse.LocalErrorId.ToString() ?? string.Empty,
                                        When = DateTime.Now,
                                        PaymentVoid = "STORNO",
                                        Slip = JsonSerializer.Serialize(terminalResponse)
                                    };

                                    // The raw response text is kept alongside the serialized
                                    // response stored in Slip.
                                    log.Responses.Add(terminalResponse.ResponseAsString);

                                    InvoiceViewModel.Document.PosTerminalLogs.Add(log);

                                    _ = await InvoiceViewModel!.InvoiceService.AddInvoiceTerminalLog(InvoiceViewModel!.Document, log);
                                }

                                // The row is removed only when the terminal reports success. A
                                // failed void leaves the payment and the lock untouched.
                                if (response.Success)
                                {
                                    ViewModel.RemoveById(id);

                                    // InvokeAsync dispatches the parent notification onto the
                                    // component's renderer context, because this callback is
                                    // invoked by the terminal service.
                                    await InvokeAsync(async () => await OnPaymentRemoved.InvokeAsync(id));

                                    // The lock stays on while any remaining row is a terminal
                                    // payment. For example, voiding one of two terminal payments
                                    // keeps the lock on, and voiding the last one clears it.
                                    InvoiceViewModel.InvoicePaymentLocked = ViewModel.Rows.Any(f => f.AutoPayments != 0);

                                    // Refreshes the payment options panel if a navigation
                                    // container exists; otherwise it awaits a completed task.
                                    await (InvoiceViewModel.RegisterNavigationContainer?.RegisterNavigationPaymentOptionsState.Refresh() ?? Task.CompletedTask);
                                }
                                else
                                {
                                    // The failure dialog appears only for a POSTerminalResponse
                                    // with non-empty text, so a failed SIX void shows no message
                                    // here.
                                    if (response.Response is POSTerminalResponse terminalResponse &&
                                        !string.IsNullOrEmpty(terminalResponse.ResponseAsString))
                                    {
                                        _ = await DialogService.ShowMessageBox(
                                            CommonLoc.GetCommonTextError(),
                                            $"Napaka pri izvedbi stornacije POS terminala! {terminalResponse.ResponseAsString}",
                                            cancelText: "OK");
                                    }
                                }
                            },
                            () =>
                            {
                            });
                    }
                    else
                    {
                        await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), "POS terminal ne podpira stornacije!", cancelText: "OK");
                    }
                }
                else
                {
                    // Payments not taken through the terminal are removed immediately, with no
                    // logging or lock update.
                    ViewModel.RemoveById(id);

                    await OnPaymentRemoved.InvokeAsync(id);
                }
            }
        }

        /// <summary>
        /// Creates the view model if it is missing, so a payment can be added before the parent
        /// supplies one.
        /// </summary>
        public void InsertPayment(RegisterInvoicePayment payment)
        {
            if (ViewModel == null)
            {
                ViewModel = new RegisterInvoiceSummaryViewModel();
            }

            ViewModel.AddRow(payment);
        }

        /// <summary>
        /// Sets the invoice total on the view model and creates the view model first if none
        /// exists.
        /// </summary>
        public void ResetPrice(decimal Price)
        {
            if (ViewModel == null)
            {
                ViewModel = new RegisterInvoiceSummaryViewModel();
            }

            ViewModel.Price = Price;
        }
    }
}
