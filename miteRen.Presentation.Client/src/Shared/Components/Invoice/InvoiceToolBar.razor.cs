/*
 * Builds the issued-invoice toolbar for a Blazor page by writing its render tree by hand: a search
 * box, a copy-print control and a button that opens invoices from another register, followed by
 * inline CSS. The copy control is either a plain button or a split button. Which one appears, and
 * which menu items it has, depends on whether email is configured, whether an A4 printer was found
 * during initialization, and on the CanPrintIssueNote parameter. Toolbar actions mostly go to
 * parent-supplied EventCallbacks. The remote button instead runs a dialog here and passes the
 * chosen InvoiceDto to OnRemoteInvoiceOpened.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Toolbar;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Device.Common.Model;
using System.Text.Json;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Invoice;

public class InvoiceToolBar : ComponentBase
{
    /// <summary>
    /// Shared by the label divs and several buttons so that the .issued-invoice-button rule in
    /// ToolbarStyle gives them weight 500.
    /// </summary>
    private const string ButtonClass = "issued-invoice-button";

    /// <summary>
    /// Emitted as raw markup after the toolbar, so these rules apply page-wide; the
    /// .issued-invoice-search rule sizes the search item to 250px, allowing it to shrink.
    /// </summary>
    private const string ToolbarStyle = "<style>\r\n    .inv-toolbar {\r\n        position: relative;\r\n        background-color: #fff !important;\r\n        border: none;\r\n    }\r\n\r\n    .inv-toolbar .k-overflow-anchor {\r\n        background-color: #fff !important;\r\n        border-color: #fff !important;\r\n        font-family: \"Open Sans\" !important;\r\n        font-size: 14px !important;\r\n        font-weight: 400 !important;\r\n        color: #121212 !important;\r\n        box-shadow: 0px 1px 3px #00000029 !important;\r\n    }\r\n\r\n    .inv-toolbar > .k-toolbar-overflow-button {\r\n        background-color: #fff !important;\r\n        border-color: #fff !important;\r\n        font-family: \"Open Sans\";\r\n        font-size: 14px;\r\n        font-weight: 400;\r\n        color: #121212;\r\n        border-color: #fff !important;\r\n        border-style: solid;\r\n        box-shadow: 0px 1px 3px rgba(0, 0, 0, .1607843137) !important;\r\n        width: 34px;\r\n    }\r\n\r\n    .inv-toolbar .k-button,\r\n    .inv-toolbar .k-split-button {\r\n        flex-shrink: 0 !important;\r\n    }\r\n\r\n    .inv-toolbar .k-toolbar {\r\n        min-width: 0;\r\n    }\r\n\r\n    .inv-toolbar .k-toolbar-items {\r\n        min-width: 0;\r\n        flex: 1 1 auto;\r\n    }\r\n\r\n    .inv-toolbar.k-toolbar {\r\n        min-width: 0;\r\n    }\r\n\r\n    .inv-toolbar .k-toolbar-item:first-child {\r\n        min-width: 0;\r\n        flex: 1 1 auto;\r\n    }\r\n\r\n    .inv-toolbar .k-spacer ~ * {\r\n        flex-shrink: 0 !important;\r\n    }\r\n\r\n    .issued-invoice-button {\r\n        font-weight: 500;\r\n    }\r\n\r\n    .issued-invoice-search {\r\n        flex: 0 1 250px;\r\n        min-width: 0;\r\n        max-width: 100%;\r\n        width: 250px;\r\n    }\r\n</style>";

    [Inject]
    private IPosPrintService PrintService { get; set; } = null!;

    [Inject]
    private ISDialogService DialogService { get; set; } = null!;

    [Inject]
    private IEmailService EmailService { get; set; } = null!;

    [Inject]
    private ClientLocalizer loc { get; set; } = null!;

    [Parameter]
    public string SearchQuery { get; set; } = string.Empty;

    [Parameter]
    public EventCallback<string> SearchCallback { get; set; } = default!;

    [Parameter]
    public EventCallback CancelCallback { get; set; } = default!;

    [Parameter]
    public EventCallback CopyCallback { get; set; } = default!;

    [Parameter]
    public EventCallback CopyCallbackA4 { get; set; } = default!;

    [Parameter]
    public EventCallback CopyPromptCallback { get; set; } = default!;

    [Parameter]
    public EventCallback CopyToPdfCallback { get; set; } = default!;

    [Parameter]
    public EventCallback SendEmailCallback { get; set; } = default!;

    [Parameter]
    public EventCallback SendEmailA4Callback { get; set; } = default!;

    [Parameter]
    public EventCallback PrintIssueNoteCallback { get; set; } = default!;

    [Parameter]
    public EventCallback<InvoiceDto> OnRemoteInvoiceOpened { get; set; } = default!;

    [Parameter]
    public bool EnableButtons { get; set; }

    [Parameter]
    public Country Country { get; set; }

    [Parameter]
    public bool CanPrintIssueNote { get; set; }

    /// <summary>
    /// Stays false until the printer query in OnInitializedAsync completes, so the first render can
    /// show the plain copy button and no A4 items; Blazor re-renders once initialization finishes.
    /// </summary>
    bool HasA4Printer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position so the renderer's diff can match frames
        // between renders.
        builder.OpenComponent<SToolbar>(0);
        builder.AddComponentParameter(1, "Class", "InvoiceToolbar issued-documents-toolbar");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderToolbarItems);
        builder.CloseComponent();
        // Plain whitespace markup between the toolbar and the style block.
        builder.AddMarkupContent(3, "\r\n\r\n\r\n");
        builder.AddMarkupContent(4, ToolbarStyle);
    }

    private void RenderToolbarItems(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ToolBarTemplateItem>(0);
        builder.AddComponentParameter(1, "Class", "issued-invoice-search");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderSearchBox);
        builder.CloseComponent();

        // A split button is used only if some option besides the prompt item would appear in its
        // menu; otherwise the prompt option is not offered at all and a single copy button prints
        // directly. The two branches use disjoint sequence numbers (3–4 versus 5–9) so switching
        // between them is diffed correctly.
        if (EmailService.HasEmailSet() || HasA4Printer || CanPrintIssueNote)
        {
            builder.OpenComponent<ToolBarTemplateItem>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderCopySplitButton);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ToolBarButton>(5);
            builder.AddComponentParameter(6, "Title", loc.GetInvoicesPrintCopyInvoice());
            builder.AddComponentParameter(7, "Enabled", EnableButtons);
            builder.AddComponentParameter(8, "OnClick", CreateClick(CopyCallback));
            builder.AddAttribute(9, "ChildContent", ButtonLabel(loc.GetInvoicesPrintCopyInvoice()));
            builder.CloseComponent();
        }

        builder.OpenComponent<ToolBarButton>(10);
        builder.AddComponentParameter(11, "Title", loc.GetInvoicesVoidFromOtherRegister());
        // No Enabled parameter is passed here, so unlike the copy controls this button does not
        // follow EnableButtons.
        builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenRemoteInvoice));
        builder.AddComponentParameter(13, "Class", ButtonClass);
        builder.AddComponentParameter(14, "Overflow", ToolBarItemOverflow.Auto);
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(content => content.AddContent(0, loc.GetInvoicesVoidFromOtherRegister())));
        builder.CloseComponent();
    }

    private void RenderSearchBox(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SearchBox>(0);
        builder.AddComponentParameter(1, "Class", "issued-document-search");
        // DefaultValue seeds the box from the parent's SearchQuery; edits reach the parent through
        // SearchCallback.
        builder.AddComponentParameter(2, "DefaultValue", SearchQuery);
        builder.AddComponentParameter(3, "Placeholder", loc.GetInvoicesInvoiceSearchPlaceholder());
        // Every value change is forwarded unchanged to the parent, which owns the actual
        // filtering.
        builder.AddComponentParameter(4, "OnValueChanged", EventCallback.Factory.Create<string>(this, value => SearchCallback.InvokeAsync(value)));
        builder.CloseComponent();
    }

    private void RenderCopySplitButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikSplitButton>(0);
        builder.AddComponentParameter(1, "Enabled", EnableButtons);
        // Clicking the main part prints the ordinary copy, the same action as the plain button;
        // the dropdown holds the alternatives.
        builder.AddComponentParameter(2, "OnClick", CreateClick(CopyCallback));
        builder.AddComponentParameter(3, "Class", ButtonClass);
        builder.AddAttribute(4, "SplitButtonContent", ButtonLabel(loc.GetInvoicesPrintCopyInvoice()));
        builder.AddAttribute(5, "SplitButtonItems", (RenderFragment)RenderSplitButtonItems);
        builder.CloseComponent();
    }

    private void RenderSplitButtonItems(RenderTreeBuilder builder)
    {
        // The prompt item is added whenever this menu renders, since the menu exists only when at
        // least one other item qualifies.
        AddSplitButtonItem(builder, 0, CopyPromptCallback, loc.GetInvoicesPrintCopyPrompt());

        if (EmailService.HasEmailSet())
        {
            AddSplitButtonItem(builder, 1, SendEmailCallback, loc.GetInvoicesPrintSendEmail());
        }

        if (HasA4Printer)
        {
            AddSplitButtonItem(builder, 2, CopyCallbackA4, loc.GetInvoicesPrintCopyInvoiceA4());
        }

        // Emailing an A4 copy needs both an email setup and an A4 printer; e.g. with email but no
        // A4 printer, only items 0 and 1 appear.
        if (EmailService.HasEmailSet() && HasA4Printer)
        {
            AddSplitButtonItem(builder, 3, SendEmailA4Callback, loc.GetInvoicesPrintSendEmailA4());
        }

        if (CanPrintIssueNote)
        {
            AddSplitButtonItem(builder, 4, PrintIssueNoteCallback, loc.GetInvoicesPrintIssueNote());
        }
    }

    private void AddSplitButtonItem(RenderTreeBuilder builder, int sequence, EventCallback callback, string text)
    {
        // Each item gets its own region keyed by its caller-supplied sequence, so the inner
        // numbers 0–2 can repeat without colliding and items keep their identity as siblings
        // appear or vanish.
        builder.OpenRegion(sequence);
        builder.OpenComponent<SplitButtonItem>(0);
        builder.AddComponentParameter(1, "OnClick", CreateClick(callback));
        builder.AddAttribute(2, "ChildContent", ButtonLabel(text));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private EventCallback<MouseEventArgs> CreateClick(EventCallback callback)
    {
        // Adapts a parameterless parent callback to the MouseEventArgs handler the buttons expect;
        // an unset (default) EventCallback simply completes without doing anything.
        return EventCallback.Factory.Create<MouseEventArgs>(this, () => callback.InvokeAsync());
    }

    /// <summary>
    /// Wraps the text in a div carrying ButtonClass; a new fragment is returned on each call,
    /// capturing the given text.
    /// </summary>
    private static RenderFragment ButtonLabel(string text) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", ButtonClass);
        builder.AddContent(2, text);
        builder.CloseElement();
    };

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // set a4printers
        List<PosHardwareDto> s = await PrintService.GetPrinters();
        // Each printer's Settings JSON is deserialized into printer settings, and null results are
        // skipped. The flag is true if any printer has PaperType.A4, with Any stopping at the
        // first match. A null or malformed Settings string makes Deserialize throw, which fails
        // initialization.
        HasA4Printer = s.Select(s => JsonSerializer.Deserialize<PosHardwarePrinterSettings>(s.Settings))
            .Any(f => f != null && f.PrintType == PaperType.A4);

    }

    private async Task OpenRemoteInvoice()
    {
        // Country is passed to the dialog content as its Country parameter; the dialog fills 85%
        // of the viewport in each direction and has an open-invoice primary button plus a cancel
        // button.
        SDialogResult dialogResult = await DialogService.Show<RemoteInvoicesDialogContent>(loc.GetInvoicesRemoteDialogTitle(), (p) =>
        {
            p.Add("Country", Country);
        }, (opt) =>
        {
            opt.Height = "85vh";
            opt.Width = "85vw";

            opt.AddPrimaryFooterButton(btn =>
            {
                btn.Text = loc.GetInvoicesRemoteOpenInvoice();
            });

            opt.AddCancelButton();
        }).Result;

        // The parent is notified only when the dialog closed through the primary (COMPLETE) button
        // with an InvoiceDto as its data; cancel, a missing button id or other data types are
        // ignored.
        if (dialogResult.BtnId is not null &&
            dialogResult.BtnId.ButtonId == SDialogButtonId.COMPLETE &&
            dialogResult.Data is not null && dialogResult.Data is InvoiceDto inv)
        {
            await OnRemoteInvoiceOpened.InvokeAsync(inv);
        }
    }
}
