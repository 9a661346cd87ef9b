/*
 * Shows the portrait register's finish screen for ViewModel.LastFinishedDocument: a check mark,
 * the finished message, the total, paid and return amounts, an optional print-copy button and a
 * void button. Initialization starts a 10-second timer that moves the shared view model back to
 * the CreateInvoice state. One cancellation source ties the parts together: Dispose, the void
 * click or the print-copy click cancels it, and the timer then does not navigate. The timer also
 * does nothing if the register has already left the Finish state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class InvoicePortraitFinish : ComponentBase, IDisposable
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ScreenCenter>(0);
        __builder.AddComponentParameter(1, "Class", "invoice-finish-center");
        __builder.AddAttribute(2, "ChildContent", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((Microsoft.AspNetCore.Components.RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<miteRen.Common.UI.Shared.Components.Buttons.SCheck>(3);
            __builder2.AddComponentParameter(4, "Selected", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder2.AddComponentParameter(5, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(46));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(6, "\r\n    ");
            __builder2.OpenElement(7, "div");
            __builder2.AddAttribute(8, "class", "purchase-finished");
            __builder2.OpenElement(9, "span");
            // The number comes from GetFURSNumber for ViewModel.Country; with no finished
            // document, null is passed to the localizer. The result is inserted as raw markup.
            __builder2.AddContent(10, (MarkupString)Loc.GetInvoicesInvoiceFinished(ViewModel.LastFinishedDocument?.GetFURSNumber(ViewModel.Country)));
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(11, "\r\n    ");
            __builder2.OpenElement(12, "div");
            __builder2.AddAttribute(13, "class", "invoice-totals");
            __builder2.OpenElement(14, "div");
            __builder2.AddAttribute(15, "class", "invoice-total-row");
            __builder2.AddContent(16, (MarkupString)Loc.GetInvoicesInvoiceTotalAmount());
            __builder2.AddContent(17, ": ");
            __builder2.OpenElement(18, "span");
            __builder2.AddAttribute(19, "class", "return-value");
            // With no finished document the amount string is null, so only a space and the
            // currency appear; otherwise it has two decimals, e.g. 12.5 becomes "12.50".
            __builder2.AddContent(20, ((ViewModel.LastFinishedDocument?.TotalAmount)?.ToString("0.00") + " " + (ViewModel.Currency)));
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(21, "\r\n        ");
            __builder2.OpenElement(22, "div");
            __builder2.AddAttribute(23, "class", "invoice-total-row");
            __builder2.AddContent(24, (MarkupString)Loc.GetInvoicesInvoiceTotalPaid());
            __builder2.AddContent(25, ": ");
            __builder2.OpenElement(26, "span");
            __builder2.AddAttribute(27, "class", "return-value");
            // Paid is derived as total plus return, e.g. a total of 12.50 and a return of 7.50
            // give "20.00". If the document or either amount is null, the lifted sum is null and
            // GetValueOrDefault prints "0.00".
            __builder2.AddContent(28, ((ViewModel.LastFinishedDocument?.TotalAmount + ViewModel.LastFinishedDocument?.ReturnAmount).GetValueOrDefault().ToString("0.00") + " " + (ViewModel.Currency)));
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(29, "\r\n        ");
            __builder2.OpenElement(30, "div");
            __builder2.AddAttribute(31, "class", "invoice-total-row");
            __builder2.AddContent(32, (MarkupString)Loc.GetInvoicesInvoiceReturn());
            __builder2.AddContent(33, " ");
            __builder2.OpenElement(34, "span");
            __builder2.AddAttribute(35, "class", "return-value");
            __builder2.AddContent(36, (((ViewModel.LastFinishedDocument?.ReturnAmount)?.ToString("0.00")) + " " + (ViewModel.Currency)));
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
            // The copy button appears only when the view model allows it, and it is disabled while
            // IsPrinting is true.
            if (ViewModel.ShowPrintLastInvoiceCopy)
            {
                __builder2.OpenElement(37, "div");
                __builder2.AddAttribute(38, "class", "invoice-print-copy");
                __builder2.OpenComponent<miteRen.Common.UI.Shared.Components.Buttons.SImageButton>(39);
                __builder2.AddComponentParameter(40, "RadioButton", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
                __builder2.AddComponentParameter(41, "ImageUrl", "_content/miteRen.Common.UI/images/print.svg");
                __builder2.AddComponentParameter(42, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Loc.GetInvoicesPrintCopyInvoiceShort()));
                __builder2.AddComponentParameter(43, "OnButtonClicked", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, OnPrintCopyClicked)));
                __builder2.AddComponentParameter(44, "Enabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(!ViewModel.IsPrinting));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            __builder2.OpenElement(45, "div");
            __builder2.AddAttribute(46, "class", "invoice-void");
            __builder2.OpenElement(47, "div");
            __builder2.AddAttribute(48, "class", "invoice-void-message");
            __builder2.AddContent(49, Loc.GetInvoicesInvoiceVoidMadeMistake());
            __builder2.CloseElement();
            __builder2.AddMarkupContent(50, "\r\n        ");
            __builder2.OpenComponent<miteRen.Common.UI.Shared.Components.Buttons.SWhiteButton>(51);
            __builder2.AddComponentParameter(52, "BoldFont", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder2.AddComponentParameter(53, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnVoidClicked)));
            __builder2.AddAttribute(54, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenElement(55, "span");
                __builder3.AddAttribute(56, "class", "void-button-text");
                __builder3.AddContent(57, Loc.GetInvoicesCancel());
                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        })));
        __builder.CloseComponent();
        __builder.AddMarkupContent(58, "\r\n\r\n\r\n");
        // Page-level CSS makes the main container a non-scrolling flex column, so the centered
        // finish block stretches to fill the remaining height.
        __builder.AddMarkupContent(59, "<style>\r\n    .portrait-layout .portrait-content > .mainContainer {\r\n        display: flex;\r\n        flex-direction: column;\r\n        height: 100%;\r\n        min-height: 0;\r\n        overflow: hidden;\r\n    }\r\n\r\n    .invoice-finish-center {\r\n        flex: 1 1 auto;\r\n        min-height: 0;\r\n        text-align: center;\r\n    }\r\n\r\n    .purchase-finished {\r\n        margin-top: 16px;\r\n    }\r\n\r\n    .invoice-totals,\r\n    .invoice-void {\r\n        display: flex;\r\n        flex-direction: column;\r\n        align-items: center;\r\n        width: 100%;\r\n        gap: 8px;\r\n        margin-top: 46px;\r\n        font-size: 16px;\r\n        font-weight: 500;\r\n        line-height: 24px;\r\n    }\r\n\r\n    .invoice-print-copy {\r\n        display: flex;\r\n        justify-content: center;\r\n        margin-top: 24px;\r\n    }\r\n\r\n    .invoice-total-row,\r\n    .invoice-void-message {\r\n        width: 100%;\r\n        text-align: center;\r\n    }\r\n\r\n    .invoice-void-message {\r\n        font-weight: 400;\r\n    }\r\n\r\n    .void-button-text {\r\n        font-weight: 500;\r\n    }\r\n</style>");
    }

    /// <summary>
    /// The timer, Dispose and both click handlers share this source. Once cancelled it stays
    /// cancelled, so the automatic return fires at most once and never after a void or print-copy
    /// click.
    /// </summary>
    private readonly CancellationTokenSource autoReturnCancellation = new();

    /// <summary>
    /// Supplied by an ancestor as a cascading value. Rendering reads the last finished document,
    /// currency, country and printing flags from it.
    /// </summary>
    [CascadingParameter]
    public RegisterInvoiceViewModel ViewModel { get; set; } = default!;
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

    protected override void OnInitialized()
    {
        base.OnInitialized();
            // Started without awaiting, so initialization and the first render are not held up for
            // 10 seconds; the discarded task runs on its own.
            _ = ReturnToNewInvoiceAfterDelayAsync();
    }

    private async Task ReturnToNewInvoiceAfterDelayAsync()
    {
        try
        {
            // Cancelling during the wait throws OperationCanceledException, and the catch ends the
            // method without navigating.
            await Task.Delay(TimeSpan.FromSeconds(10), autoReturnCancellation.Token);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        // The state change is dispatched through InvokeAsync so it runs on the component's
        // synchronization context, since the continuation after the delay may resume on another
        // thread.
        await InvokeAsync(async () =>
            {
                // This is re-checked inside the dispatch because a click or Dispose may cancel
                // between the end of the delay and this callback. It also keeps a register that
                // has already left Finish from being pulled back.
                if (autoReturnCancellation.IsCancellationRequested || RegisterStateViewModel.RegisterPortraitState != miteRen.Core.Application.Client.Common.RegisterPortraitState.Finish)
                {
                return;
            }

            await ViewModel.GoToState(miteRen.Core.Application.Client.Common.RegisterPortraitState.CreateInvoice, true, null);
        });
    }

    /// <summary>
    /// Cancelling before disposing makes a pending delay end through its catch block instead of
    /// navigating after the component is gone.
    /// </summary>
    public void Dispose()
    {
        autoReturnCancellation.Cancel();
        autoReturnCancellation.Dispose();
    }

    private async Task OnVoidClicked()
    {
        // With no finished document there is nothing to void, so the click is ignored and the
        // timer keeps running.
        var invoice = ViewModel.LastFinishedDocument;
        if (invoice is null)
        {
            return;
        }

        // Stops the auto-return so the timer cannot send the register to CreateInvoice while the
        // void flow starts.
        autoReturnCancellation.Cancel();

        // The last document and a flag that preselects all of its items are handed to the Void
        // state through GoToState.
        var parameters = new Dictionary<string, object>
        {
            { "Invoice", invoice },
            { "SelectAllInvoiceItems", true }
        };

        await ViewModel.GoToState(miteRen.Core.Application.Client.Common.RegisterPortraitState.Void, true, parameters);
    }

    private async Task OnPrintCopyClicked()
    {
        // Cancelling here keeps the finish screen open until the user leaves it, because the
        // source cannot be reset.
        autoReturnCancellation.Cancel();
        // Re-rendering before and after the awaited print lets the button's Enabled binding pick
        // up IsPrinting changes during and after printing.
        await InvokeAsync(StateHasChanged);
        await ViewModel.PrintLastFinishedInvoiceCopy();
        await InvokeAsync(StateHasChanged);
    }
}
