/*
 * Mirrors the POS terminal service's message, visibility and cancel-allowed streams into component
 * properties, and offers actions to run a terminal test payment, cancel a transaction or
 * reconnect. OnInitialized subscribes to the streams, and Dispose releases those subscriptions.
 * ExecuteTest runs a fixed-amount transaction and reports terminal failures as toasts. When a
 * printer, report and terminal settings are all found, it then prints an invoice carrying the
 * terminal slip and log, optionally followed by an issuer copy. RefreshConnection pushes into the
 * same streams this component listens to, so its progress shows through the subscriptions.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Device.Common.Enums;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using Telerik.Blazor.Components;
using miteRen.Device.Common.Utilities;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Device.Common;
using miteRen.Device.Common.Model;
using System.Text.Json;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Layout;
using DevExpress.XtraReports.UI;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;

namespace miteRen.Presentation.Client.Shared.Components
{
    public partial class TerminalPaymentContainer : ComponentBase, IDisposable
    {
        [Inject] private IToastService ToastService { get; set; } = default!;

        [Inject] private CommonLocalizer CommonLoc { get; set; } = default!;

        [Inject] private ClientLocalizer Loc { get; set; } = default!;

        [Inject] private IDialogProxyService PrintDialogService { get; set; } = default!;

        [Inject] private ISDialogService dialogService { get; set; } = default!; 
        [Inject] private IPosPrintService printService { get; set; } = default!;
        [Inject] private IPosTerminalService posTerminalService { get; set; } = default!;
        

        /// <summary>
        /// These three properties are written only by the subscriptions set up in OnInitialized,
        /// and each write is followed by a re-render request.
        /// </summary>
        public bool View { get; set; }
        public bool Cancelable { get; set; }
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Handle for the Message stream; Subscription2 and Subscription3 hold the View and
        /// Cancelable handles, and Dispose releases all three.
        /// </summary>
        private IDisposable? Subscription { get; set; }

        private IDisposable? Subscription2 { get; set; }

        private IDisposable? Subscription3 { get; set; }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            try
            {
                // If any of the three streams is missing, no subscription is made, so the
                // properties keep their defaults and Dispose has nothing to release.
                if (posTerminalService.Message == null || posTerminalService.View == null || posTerminalService.Cancelable == null)
                {
                    return;
                }

                Subscription = posTerminalService.Message
                    ?.Subscribe(
                        message =>
                        {
                            Message = message;
                            // Stream callbacks can arrive off the render context, so the re-render
                            // goes through InvokeAsync rather than calling StateHasChanged
                            // directly.
                            InvokeAsync(StateHasChanged);
                        },
                        (ex) =>
                        {
                            // A stream error is rethrown as a UserFriendlyException that uses the
                            // stream's text for both of its messages.
                            throw new UserFriendlyException(ex.Message, ex.Message);
                        },
                        () =>
                        {
                            Subscription?.Dispose();
                        });

                Subscription2 = posTerminalService.View
                        ?.Subscribe(
                            view =>
                            {
                                View = view;
                                InvokeAsync(StateHasChanged);
                            },
                            (ex) =>
                            {
                                throw new UserFriendlyException(ex.Message, ex.Message);
                            },
                            () =>
                            {
                                Subscription?.Dispose();
                            });

                Subscription3 = posTerminalService.Cancelable
                        ?.Subscribe(
                            cancelable =>
                            {
                                Cancelable = cancelable;
                                InvokeAsync(StateHasChanged);
                            },
                            (ex) =>
                            {
                                throw new UserFriendlyException(ex.Message, ex.Message);
                            },
                            () =>
                            {
                                Subscription?.Dispose();
                            });

            }
            catch
            {

            }

        }

        public void Dispose()
        {
            // Null-conditional because OnInitialized may have returned before subscribing.
            Subscription?.Dispose();
            Subscription2?.Dispose();
            Subscription3?.Dispose();
        }

        public async Task ExecuteTest()
        {
            // A failed print shows a message box, and a finished print needs no action, so its
            // callback just returns a completed task.
            var onPrintFailed = () =>
            {
                return PrintDialogService.ShowMessageBox(Loc.GetInvoicesPrintError(), Loc.GetInvoicesPrintErrorMessage());
            };

            var onPrintFinished = () =>
            {
                return Task.CompletedTask;
            };

            // Runs a terminal transaction for the fixed amount 0.1 without a linked POS document;
            // resp may be null, and later steps substitute empty values for it.
            var resp = await posTerminalService.BeginTransactionNoPOS(0.1m, true);

            // Only an error text together with an Error, Cancel or Timeout status aborts. An error
            // text with any other status lets the flow continue to printing.
            if (!String.IsNullOrEmpty(posTerminalService.LastErrorMessage))
            {
                if (posTerminalService.Status == TerminalStatus.Error || posTerminalService.Status == TerminalStatus.Cancel || posTerminalService.Status == TerminalStatus.Timeout)
                {
                    var errorMessage = "";
                    switch (posTerminalService.Status)
                    {
                        default:
                            errorMessage = posTerminalService.LastErrorMessage;
                            break;
                        // The terminal's own text is only wrapped for Error; timeout and
                        // cancel use fixed texts, and the raw message is dropped for them.
                        case TerminalStatus.Error:
                            errorMessage = Loc.GetPosHardwarePosTerminalError(posTerminalService.LastErrorMessage);
                            break;
                        case TerminalStatus.Timeout:
                            errorMessage = Loc.GetPosHardwarePosTerminalTimeout();
                            break;
                        case TerminalStatus.Cancel:
                            errorMessage = Loc.GetPosHardwarePosTerminalCancel();
                            break;
                    }
                    ToastService.Error(errorMessage);
                    return;
                }
            }

            // The printer and report are looked up by the ids stored in the default settings;
            // FirstOrDefault yields null when an id matches none.
            var printerSettings = await printService.GetDefaultSettings("");

            var printers = await printService.GetPrinters();
            var printer = printers.Where(w => w.Id == printerSettings.SelectedPrinter).FirstOrDefault();

            var reports = await printService.GetReportModels(null);
            var report = reports.Where(w => w.Id == printerSettings.SelectedReport).FirstOrDefault();

            var settings = await posTerminalService.GetSettings();

            // All three must be found for anything to print; otherwise the method goes straight to
            // the success toast.
            if (printer != null && report != null && settings != null)
            {
                var data = printService.GetDefaultData();
                // The slip is stored as a JSON array holding one response, using an empty response
                // when the terminal returned none.
                data.PosTerminalSlip = JsonSerializer.Serialize(new List<POSTerminalResponse>() { resp ?? new POSTerminalResponse() });

                // Terminal fields map onto the log, e.g. TIDNumber becomes TerminalId and
                // TerminalID becomes DeviceId; missing fields become empty strings before the
                // helper conversions.
                var log = new InvoicePosTerminalLogDto()
                {
                    InternalNumber = data.InternalNumber,
                    InternalYear = data?.Year,
                    InvoiceId = data?.Id ?? string.Empty,
                    Amount = POSTerminalHelper.GetTransactionAmount(resp?.TransactionAmount1 ?? string.Empty),
                    CardName = resp?.CompanyName ?? string.Empty,
                    DateTime = POSTerminalHelper.GetDateTime(resp?.TransactionDate ?? string.Empty, resp?.TransactionTime ?? string.Empty),
                    TerminalId = resp?.TIDNumber ?? string.Empty,
                    DeviceId = resp?.TerminalID ?? string.Empty,
                    TransactionId = resp?.TransactionNumber ?? string.Empty,
                    RefferenceId = resp?.AuthorizationCode ?? string.Empty,
                    When = DateTime.Now,
                };

                log.Responses.Add(resp?.ResponseAsString ?? string.Empty);

                data?.PosTerminalLogs.Add(log);

                await printService.PrintInvoice(data, onPrintFinished, onPrintFailed, printerSettings.SelectedPrinter, printerSettings.SelectedReport, false, string.Empty, false);

                // An issuer copy is printed when the settings ask for one or the response's
                // signature line flag is "0", and only if PrintWithMiteRen is also set.
                if (settings.PrintIssuerCopy || resp?.SignatureLinePrintFlag == "0")
                {
                    if (settings.PrintWithMiteRen)
                    {
                        // Printers with the Windows driver get the slip rendered as an XtraReport.
                        // Other drivers get an ESC/POS slip built from the same report model and
                        // data.
                        if (printer.PrinterDriverId == miteRen.Device.Common.PrinterDriver.WINDOWS)
                        {
                            var posSlip = await printService.GetPosSlip(printService.GetModel(report), data, true);

                            await printService.PrintXtraReport(posSlip ?? new XtraReport(), "", DocumentType.Invoice, onPrintFinished, onPrintFailed, false, string.Empty, false);
                        }
                        else
                        {
                            await printService.PrintESCPosSlip(printService.GetModel(report), data, onPrintFailed, true, false);
                        }
                    }
                }
            }

            // Reached whenever the terminal step did not abort, including when printing was
            // skipped.
            ToastService.Success(Loc.GetPosHardwarePosTerminalSuccess());
        }

        public Task CancelTransaction()
        {
            return posTerminalService.CancelTransaction();
        }

        public async Task RefreshConnection()
        {
            // Pushing into the service's streams shows the overlay and the checking message
            // through this component's own subscriptions.
            posTerminalService.View?.OnNext(true);
            posTerminalService.Message?.OnNext(Loc.GetPosHardwarePosTerminalCheckingConn());

            // The pause keeps the checking message on screen for at least 500 ms before Reconnect
            // starts.
            await Task.Delay(500);

            await posTerminalService.Reconnect();

            // The overlay is hidden only after Reconnect completes; if Reconnect throws, this line
            // is not reached.
            posTerminalService.View?.OnNext(false);
        }
    }
}
