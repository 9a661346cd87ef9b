/*
 * Renders a portrait cash-management panel for one register and runs its cash actions. The panel
 * is a collapsible card with three balance rows, a synchronize button and a last-sync note, plus
 * action buttons for the entry view and, when parameters allow, a cashier report. BuildRenderTree
 * hands the card to BuildCard, which hands its body and footer to BuildBalances and BuildFooter.
 * Two busy flags disable their buttons while async work runs and are cleared in finally blocks,
 * each followed by a re-render. BookInvoicesPortrait chains a filter dialog, synchronization, a
 * cash-flow query, a review dialog, booking, a balance refresh and a result dialog, and returns
 * whether every step succeeded.
 */
namespace miteRen.Presentation.Client.Shared.Components.Register
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using miteRen.Common.DTOs;
    using miteRen.Common.UI.Shared.Components.Buttons;
    using miteRen.Common.UI.Shared.Components.Card;
    using miteRen.Core.Application.Client.Common;
    using miteRen.Core.Application.Client.Features.Register.Commands;
    using miteRen.Presentation.Client.Model.Register;

    /// <summary>
    /// Builds its markup in code rather than in a Razor template, so every element, component
    /// parameter and child fragment below is added by hand with explicit sequence numbers.
    /// </summary>
    public class RegisterCashManagementPortrait : Finish.RegisterFinishDialogContent
    {
        /// <summary>
        /// Emitted as raw markup after the panel's outer div on every render. The actions block
        /// uses margin-top auto inside the column flex container, so the buttons sit at the bottom
        /// of the available height.
        /// </summary>
        private const string Styles = @"<style>
    .portrait-layout .portrait-content.register-cash-management-content {
        padding-bottom: 0;
    }

    .portrait-layout .portrait-content > .mainContainer {
        height: 100%;
        min-height: 0;
    }

    .register-cash-management {
        display: flex;
        flex-direction: column;
        height: 100%;
        min-height: 0;
    }

    .register-cash-management-card-list {
        width: 100%;
    }

    .register-cash-management-actions {
        display: flex;
        flex-direction: column;
        gap: 12px;
        width: 100%;
        margin-top: auto;
        padding-top: 16px;
    }

    .register-cash-management-action {
        width: 100%;
    }

    .register-cash-management-icon {
        width: 24px;
        height: 24px;
    }

    .register-cash-management-title {
        min-width: 0;
        justify-content: flex-start !important;
        color: #023444;
        font-weight: 500;
        overflow: hidden;
        text-align: left;
        text-overflow: ellipsis;
        white-space: nowrap;
    }

    .s-card-list .s-card .s-card-section.register-cash-management-balances {
        flex-direction: column;
        gap: 12px;
        padding: 16px;
        color: #023444;
        font-size: 16px;
    }

    .register-cash-management-row {
        display: flex;
        align-items: center;
        justify-content: space-between;
        gap: 16px;
        width: 100%;
    }

    .register-cash-management-row > span:first-child {
        min-width: 0;
        text-align: left;
    }

    .register-cash-management-value {
        flex: 0 0 auto;
        text-align: right;
        white-space: nowrap;
    }

    .register-cash-management-total {
        margin-top: 12px;
        font-weight: 500;
    }

    .register-cash-management-footer {
        display: flex;
        align-items: center;
        justify-content: space-between;
        gap: 16px;
        width: 100%;
    }

    .register-cash-management-last-sync {
        min-width: 0;
        color: #757575;
        font-size: 12px;
        text-align: right;
    }
</style>";

        /// <summary>
        /// True only while SynchronizeFromCard is running. It disables the card's synchronize
        /// button and makes a second click return at once.
        /// </summary>
        private bool IsSynchronizing { get; set; }

        /// <summary>
        /// True while the cashier report is being queried and exported. It disables the report
        /// button, which is rendered only when cashier reports are allowed.
        /// </summary>
        private bool IsGeneratingCashierReport { get; set; }

        /// <summary>
        /// With a RegisterId of "3" and a RegisterName of "Main", this yields the localized label
        /// followed by "3: Main". When the id is null or blank, only the label is returned, even if
        /// a name is set.
        /// </summary>
        private string RegisterTitle
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(RegisterBalance.RegisterId))
                {
                    return $"{Loc.GetRegisterFinishRegister()} {RegisterBalance.RegisterId}: {RegisterBalance.RegisterName}";
                }

                return Loc.GetRegisterFinishRegister();
            }
        }

        /// <summary>
        /// Shows day, month, year and 24-hour time with seconds, inserted into the localized
        /// template. When no sync time is known, the not-synced message is used instead.
        /// </summary>
        private string LastSyncText
        {
            get
            {
                if (!LastSyncTime.HasValue)
                {
                    return Loc.GetRegisterFinishNotSyncedYet();
                }

                return Loc.GetRegisterFinishLastSync(LastSyncTime.Value.ToString("dd.MM.yyyy HH:mm:ss"));
            }
        }

        /// <summary>
        /// Sequence numbers are fixed per call site so Blazor's diff can match frames between
        /// renders. The optional cashier button has its own range, 11 to 15, so the frames that are
        /// always present keep the same numbers whether or not it is shown.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "register-cash-management");

            builder.OpenComponent<SCardList>(2);
            builder.AddComponentParameter(3, "Class", "register-cash-management-card-list");
            // SCardList invokes BuildCard with its own builder, so the fragment's sequence numbers
            // start again at 0 without clashing with this method's numbers.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildCard);
            builder.CloseComponent();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "register-cash-management-actions");

            builder.OpenComponent<SWhiteButton>(7);
            builder.AddComponentParameter(8, "Class", "register-cash-management-action");
            builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenRegisterEntries));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(content => content.AddContent(0, Loc.GetRegisterFinishEntryView())));
            builder.CloseComponent();

            // A null CommonParameters counts as not allowed, so the button is hidden until the
            // parameters are loaded and permit it.
            if (ParametersLoader.CommonParameters?.AllowsCashierReport ?? false)
            {
                builder.OpenComponent<SWhiteButton>(11);
                builder.AddComponentParameter(12, "Class", "register-cash-management-action");
                builder.AddComponentParameter(13, "Enabled", !IsGeneratingCashierReport);
                builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CashierReportPortrait));
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(content => content.AddContent(0, Loc.GetRegisterFinishCashierReport())));
                builder.CloseComponent();
            }

            // The first CloseElement ends the actions div and the second ends the outer panel div,
            // so the styles below become a sibling of the panel.
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(16, Styles);
        }

        private void BuildCard(RenderTreeBuilder builder)
        {
            // The icon column width matches the icon's CSS size of 24px. RegisterTitle is read
            // inside the header fragment, so it is evaluated again on each render after a balance
            // refresh.
            builder.OpenComponent<SCollapsableCard>(0);
            builder.AddComponentParameter(1, "HeaderContent1Width", "24px");
            builder.AddComponentParameter(2, "HeaderContent2Class", "content2-left register-cash-management-title");
            builder.AddAttribute(3, "HeaderContent1", (RenderFragment)(header => header.AddMarkupContent(0, "<img class=\"register-cash-management-icon\" src=\"_content/miteRen.Common.UI/ico/shopping-cart.svg\" alt>")));
            builder.AddAttribute(4, "HeaderContent2", (RenderFragment)(header => header.AddContent(0, RegisterTitle)));
            builder.AddAttribute(5, "CollapsibleContent", (RenderFragment)BuildBalances);
            builder.AddAttribute(6, "FooterContent", (RenderFragment)BuildFooter);
            builder.CloseComponent();
        }

        /// <summary>
        /// The total row takes RegisterBalance.Balance as it is rather than adding the two rows
        /// above it. Its extra class gives it the heavier weight and top margin.
        /// </summary>
        private void BuildBalances(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SCardSection>(0);
            builder.AddComponentParameter(1, "Class", "register-cash-management-balances");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(section =>
            {
                AddBalanceRow(section, "register-cash-management-row", Loc.GetRegisterCashManagementCashBalance(), RegisterBalance.BookedBalance);
                AddBalanceRow(section, "register-cash-management-row", Loc.GetRegisterCashManagementUntransferredCash(), RegisterBalance.UnBookedBalance);
                AddBalanceRow(section, "register-cash-management-row register-cash-management-total", Loc.GetRegisterCashManagementTotal(), RegisterBalance.Balance);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Static because it only writes to the builder it is given. Label and amount sit in two
        /// spans that the row's flex layout pushes to opposite edges.
        /// </summary>
        private static void AddBalanceRow(RenderTreeBuilder builder, string rowClass, string label, decimal? amount)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", rowClass);
            builder.OpenElement(2, "span");
            builder.AddContent(3, label);
            builder.CloseElement();
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "register-cash-management-value");
            builder.AddContent(6, FormatAmount(amount));
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The synchronize button and the last-sync text share one flex row. The button's Enabled
        /// flag follows IsSynchronizing on each render.
        /// </summary>
        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "register-cash-management-footer");

            builder.OpenComponent<SCardButton>(2);
            builder.AddComponentParameter(3, "Enabled", !IsSynchronizing);
            builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SynchronizeFromCard));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, Loc.GetRegisterCashManagementSynchronize())));
            builder.CloseComponent();

            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "register-cash-management-last-sync");
            builder.AddContent(8, LastSyncText);
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Sets the flag and re-renders before awaiting, so the button shows as disabled while
        /// Synchronize runs. The finally block clears the flag even if Synchronize throws.
        /// </summary>
        private async Task SynchronizeFromCard()
        {
            if (IsSynchronizing)
            {
                return;
            }

            IsSynchronizing = true;
            await InvokeAsync(StateHasChanged);

            try
            {
                await Synchronize();
            }
            finally
            {
                IsSynchronizing = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Moves the invoice model to the entry-view state instead of opening a dialog.
        /// </summary>
        private Task OpenRegisterEntries()
        {
            return InvoiceModel.GoToState(RegisterPortraitState.RegisterFinishEntryView);
        }

        /// <summary>
        /// Shows the date filter and fetches the report through the mediator. It exports the report
        /// to PDF in memory, then raises PdfPreviewRequested so the preview can download, email or
        /// print it.
        /// </summary>
        private async Task CashierReportPortrait()
        {
            var dialogResult = await FlexibleDialogService.Show<Finish.RegisterCashierReportFilterPortrait>(
                options: options =>
                {
                    options.Title = Loc.GetRegisterFinishCashierReport();
                    options.AddConfirmCancelButton();
                });

            // Goes on only if the dialog was confirmed and its Data is the filter component
            // itself. A null result, a cancel or any other data returns before the busy flag is
            // set.
            if (dialogResult?.HasConfirmed != true || dialogResult.Data is not Finish.RegisterCashierReportFilterPortrait filter)
            {
                return;
            }

            IsGeneratingCashierReport = true;
            await InvokeAsync(StateHasChanged);

            try
            {
                var reportResult = await Mediator.Send(new Core.Application.Client.Features.PosHardware.Queries.GetCashierReportPDFQuery
                {
                    FromDate = filter.FromDate,
                    ToDate = filter.ToDate
                });

                // A failed query or a null report shows the no-data warning. The return inside try
                // still runs the finally block, which resets the flag.
                if (!reportResult.Succeeded || reportResult.Data is null)
                {
                    await FlexibleDialogService.ShowMessageBox(
                        Loc.GetRegisterFinishWarning(),
                        Loc.GetRegisterFinishNoData(),
                        "OK");
                    return;
                }

                var report = reportResult.Data;
                // The stream is disposed when the try block ends. ToArray copies the bytes, so
                // pdfData stays usable by the preview callbacks afterwards.
                await using var stream = new MemoryStream();
                await report.ExportToPdfAsync(stream);
                var pdfData = stream.ToArray();
                // Uses local time to the minute, so two reports made in the same minute share a
                // name. The email attachment gets ".pdf" appended, while the download is given the
                // name without it.
                var fileName = $"Blagajniski_dnevnik_{DateTime.Now:dd_MM_yyyy_HH_mm}";

                // The callbacks capture pdfData, fileName and report, and run only when the user
                // acts in the preview, after the finally block has already cleared the busy flag.
                // Printing receives the report object, not the exported bytes.
                await PdfPreviewRequested.InvokeAsync(new Model.PdfPreviewRequest
                {
                    PdfData = pdfData,
                    Title = Loc.GetRegisterFinishCashierReport(),
                    ShowEmail = EmailConfigurationService.HasEmailSet(),
                    DownloadAsync = () => OnDownloadClicked(pdfData, fileName),
                    SendEmailAsync = () => OnPortraitEmailClicked(pdfData, $"{fileName}.pdf", Loc.GetRegisterFinishCashierReport()),
                    PrintAsync = () => OnPrintClicked(report, true)
                });
            }
            finally
            {
                IsGeneratingCashierReport = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Returns false on every cancel or failure, and true only after booking succeeds and the
        /// new-state dialog has been shown.
        /// </summary>
        public async Task<bool> BookInvoicesPortrait()
        {
            var dialogResult = await FlexibleDialogService.Show<Finish.RegisterClosureFilterPortrait>(
                options: options =>
                {
                    options.Title = Loc.GetRegisterFinishBookInvoicesTitle();
                    options.AddConfirmCancelButton();
                });

            if (dialogResult?.HasConfirmed != true || dialogResult.Data is not Finish.RegisterClosureFilterPortrait filter)
            {
                return false;
            }

            // Checked only after the filter is confirmed, so a missing register throws after the
            // user has picked dates.
            var currentRegister = Register ?? throw new InvalidOperationException("Register is not initialized.");
            // Synchronization is started without awaiting, so it runs at the same time as the
            // cash-flow query. Its result is awaited afterwards, and a failed sync, which has
            // already shown its own message, discards the query result.
            var synchronizationTask = SynchronizeForRegisterClosure();
            var cashFlowResult = await Mediator.Send(new Core.Application.Client.Features.PosHardware.Queries.GetRegisterCashFlowDataQuery
            {
                ForDate = filter.ForDate,
                ToDate = filter.ToDate,
                RegisterId = currentRegister.RegisterId,
                RegisterCode = currentRegister.RegisterCode
            });

            if (!await synchronizationTask)
            {
                return false;
            }

            // An empty list is treated the same as a failed query and shows the no-data warning.
            if (!cashFlowResult.Succeeded || cashFlowResult.Data == null || cashFlowResult.Data.Count == 0)
            {
                await FlexibleDialogService.ShowMessageBox(
                    Loc.GetRegisterFinishWarning(),
                    Loc.GetRegisterFinishNoData(),
                    "OK");
                return false;
            }

            var reviewResult = await FlexibleDialogService.Show<Finish.RegisterClosureReviewPortrait>(
                parameters =>
                {
                    // The same list shown for review is later sent unchanged in
                    // BookRegisterEntryCommand.
                    parameters.Add(nameof(Finish.RegisterClosureReviewPortrait.Invoices), cashFlowResult.Data);
                },
                options =>
                {
                    options.Title = Loc.GetRegisterFinishBookInvoicesTitle();
                    options.AddConfirmCancelButton();
                });

            if (reviewResult?.HasConfirmed != true)
            {
                return false;
            }

            var bookResult = await Mediator.Send(new BookRegisterEntryCommand { Invoices = cashFlowResult.Data });
            // Only isBooked from the returned tuple is used. bookingErrors and invoicesToBook are
            // unpacked but not read.
            var (isBooked, bookingErrors, invoicesToBook) = bookResult.Data;

            if (!bookResult.Succeeded || !isBooked)
            {
                // Shows the server's error lines when there are any, otherwise the generic
                // connection-error text.
                var message = string.IsNullOrWhiteSpace(bookResult.ErrorLines)
                    ? Loc.GetExceptionAdminConnectionErrror()
                    : bookResult.ErrorLines;

                await FlexibleDialogService.ShowMessageBox(
                    Loc.GetRegisterFinishWarning(),
                    message,
                    "OK");
                return false;
            }

            // The balance is refreshed first so that the result dialog receives the updated
            // RegisterBalance.
            await RefreshBalance();
            await FlexibleDialogService.Show<Finish.RegisterFinishNewStateDialogContent>(
                parameters => parameters.Add(nameof(Finish.RegisterFinishNewStateDialogContent.RegisterBalance), RegisterBalance),
                options =>
                {
                    options.Title = Loc.GetRegisterFinishNewStateTitle();
                    options.AddPrimaryFooterButton(button => button.Text = CommonLoc.GetButtonsbtnOk());
                });

            return true;
        }

        /// <summary>
        /// Each failure shows a message box and returns false: no current POS device, a failed
        /// command, or a command result of false. On success the balance is refreshed. LastSyncTime
        /// is updated only if the lookup succeeds, and a failed lookup still returns true.
        /// </summary>
        private async Task<bool> SynchronizeForRegisterClosure()
        {
            if (AppContext.CurrentPosDevice is null)
            {
                await FlexibleDialogService.ShowMessageBox(
                    Loc.GetExceptionTitle(),
                    Loc.GetExceptionAdminConnectionErrror(),
                    "OK");
                return false;
            }

            var synchronizationResult = await Mediator.Send(new SynchronizationRegisterTriggerCommand());
            if (!synchronizationResult.Succeeded || !synchronizationResult.Data)
            {
                await FlexibleDialogService.ShowMessageBox(
                    Loc.GetExceptionTitle(),
                    Loc.GetExceptionAdminConnectionErrror(),
                    "OK");
                return false;
            }

            await RefreshBalance();

            var lastSyncResult = await Mediator.Send(new Core.Application.Client.Features.PosDeviceConfiguration.Queries.GetLastRegisterSyncTimeQuery
            {
                BusinessPremiseID = AppContext.CurrentPosDevice.BusinessPremiseID,
                CompanyID = AppContext.CurrentPosDevice.CompanyID,
                ElectronicDeviceID = AppContext.CurrentPosDevice.ElectronicDeviceID
            });
            if (lastSyncResult.Succeeded)
            {
                LastSyncTime = lastSyncResult.Data;
            }

            return true;
        }

        /// <summary>
        /// A null amount is shown as zero. The "n2" format uses the current culture's group
        /// separator and two decimal places, so under en-US, 1234.5 becomes "1,234.50 €".
        /// </summary>
        private static string FormatAmount(decimal? amount)
        {
            return $"{amount ?? 0m:n2} €";
        }
    }
}
