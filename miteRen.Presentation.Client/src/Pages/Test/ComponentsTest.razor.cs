/*
 * Builds a Blazor test page at /componentsTest by writing its render tree by hand. The page shows
 * a tab strip of sample UI components and connects their events to handlers that open dialogs,
 * send MediatR commands and queries, and call the email, fiscalization and POS dialog services.
 * BuildRenderTree lays out a top navigation bar and a header/content layout whose main area is
 * BuildTabs, which hands each tab to one Build...Tab method; small helpers such as AddButton,
 * AddToolBarButton, AddTextBox and AddReadOnlyDateTimePicker emit the repeated component shapes.
 * Page state lives in private fields and properties: license dates, the email model, the invoice
 * list model and the payment view models. OnInitializedAsync seeds this state before the first
 * render, and the handlers change it later. Every callback is created with this component as
 * receiver, so Blazor re-renders the page after each handler finishes and the render fragments
 * read the updated fields on the next pass.
 */
#pragma warning disable BL0006 // Do not use RenderTree types
using System.Linq.Expressions;
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Email;
using miteRen.Common.Models;
using miteRen.Common.Models.Email;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Common.UI.Shared.Components.Toolbar;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Common.UI.Shared.Layout.LeftRightLayout;
using miteRen.Common.UI.Shared.Layout.MultiRowLayout;
using miteRen.Common.UI.Shared.Model;
using miteRen.Common.UI.Shared.Model.CardList;
using miteRen.Common.UI.Shared.Model.HTiles;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client;
using miteRen.Presentation.Client.Model.Invoice;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.Invoice;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using miteRen.Presentation.Client.Shared.Components.Register;
using miteRen.Presentation.Client.Shared.Components.Register.Finish;
using miteRen.Presentation.Client.Shared.Components.Startup;
using miteRen.Presentation.Client.Shared.Components.Test;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Pages.Test;

/// <summary>
/// Registers the component as a routable page; the class has no markup file, so everything the
/// route shows comes from BuildRenderTree and the methods it calls.
/// </summary>
[Route("/componentsTest")]
public class ComponentsTest : ComponentBase
{
    /// <summary>
    /// Emitted as raw markup at the end of BuildRenderTree. The tab class is the one BuildTabs
    /// passes to the tab strip, and circleButton shapes the round "!" button on the buttons tab.
    /// The !important flags let these rules override the button component's own size, padding and
    /// minimum height.
    /// </summary>
    private const string PageStyle = """
        <style>
            .tab {
                width: 100%;
                height: 100%;
            }

            .circleButton {
                border-radius: 50%;
                width: 24px !important;
                height: 24px !important;
                padding-left: 0px !important;
                padding-right: 0px !important;
                min-height: 0px !important;
                font-weight: 800 !important;
                font-size: 19px !important;
            }
        </style>
        """;

    /// <summary>
    /// Supplied by an ancestor cascading value. OnInitializedAsync, GetLicenses, DeleteLicenses and
    /// CheckLicenses dereference AppContext.Context directly, so the page expects to be rendered
    /// under that provider.
    /// </summary>
    [CascadingParameter]
    public AppContextProvider AppContext { get; set; } = default!;

    [Inject]
    private CommonLocalizer CommonLoc { get; set; } = null!;

    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;

    /// <summary>
    /// Used by SendEmail and TestEmail, which pass it the consent prompt and the result reporting
    /// as callbacks rather than handling those steps here.
    /// </summary>
    [Inject]
    private EmailService SEmailService { get; set; } = null!;

    [Inject]
    private IMediator Mediator { get; set; } = null!;
    [Inject]
    private IMapper Mapper { get; set; } = null!;
    [Inject]
    private IPosDialogService PosDialogs { get; set; } = null!;

    [Inject]
    private IFiscalizationService FiscalService { get; set; } = null!;
    /// <summary>
    /// PingServer reads Message from this service after Ping has completed, so the text shown comes
    /// from the state the service holds after that call.
    /// </summary>
    [Inject]
    private IFURSService FURSService { get; set; } = null!;

    /// <summary>
    /// Serves the generic message boxes and component dialogs, while PosDialogs serves the
    /// POS-specific dialogs on the POS Dialogs tab.
    /// </summary>
    [Inject]
    private ISDialogService DialogService { get; set; } = null!;

    /// <summary>
    /// Filled with four tiles by InitializeHTiles and passed to the HTiles component as its model;
    /// the same instance is kept across renders, so the selection state stays with it.
    /// </summary>
    public HTilesViewModel HTilesModel { get; set; } = new HTilesViewModel();
    private List<InvoiceDto> InvoiceDtoList = new();
    /// <summary>
    /// Its price is set to 1.8 in InitializePaymentSummary, and OnPaymentEntered appends each
    /// payment entered on the payment tab to it.
    /// </summary>
    private RegisterInvoiceSummaryViewModel PaymentSummaryModel = new();
    /// <summary>
    /// The price of 1.8 matches the summary model's price, so both payment components start from
    /// the same amount.
    /// </summary>
    private RegisterPaymentMethodsViewModel PaymentMethodsModel = new()
    {
        Price = (decimal)1.8
    };

    /// <summary>
    /// This and the next two values feed the disabled pickers on the license tab. They stay null
    /// until OnInitializedAsync or a license handler sets them, and the pickers then show an empty
    /// value.
    /// </summary>
    private DateTime? LicenseCheckTime { get; set; }

    private DateTime? LicenseBlockTime { get; set; }

    private DateTime? ServerTime { get; set; }

    /// <summary>
    /// OnLoadDataToSend replaces this whole model each time the synchronisation grid reads data.
    /// OnSendInvoicesToAdminClicked sends whatever invoices the current instance holds.
    /// </summary>
    private InvoiceListModel InvoiceListModel { get; set; } = new();

    private InvoiceContainer? InvCont { get; set; }

    /// <summary>
    /// Declared non-null but assigned only in OnInitializedAsync, which runs before the keypad
    /// input tab first reads it as the search's selected value.
    /// </summary>
    private LegalPersonDto LegalPerson { get; set; } = null!;

    /// <summary>
    /// The sender, subject and body text boxes write straight into this model. ToEmailAddresses is
    /// filled separately from To just before sending.
    /// </summary>
    private EmailModel EmailModel { get; set; } = new();

    /// <summary>
    /// Holds the raw recipient text as typed; SendEmail splits it on ';' into the model's address
    /// list.
    /// </summary>
    private string To { get; set; } = string.Empty;
    /// <summary>
    /// Set by the component reference capture on the synchronisation tab, so it stays null until
    /// that tab's grid has rendered. OnSendInvoicesToAdminClicked uses it to reload the grid and
    /// skips the reload while it is null.
    /// </summary>
    private InvoiceList? InvoiceList { get; set; } = default!;

    /// <summary>
    /// Shown in a span on the email tab. TestEmail sets it from the returned status, and nothing
    /// else writes it.
    /// </summary>
    public string EmailStatus { get; set; } = string.Empty;

    /// <summary>
    /// Renders three siblings in order: the navigation bar, the header/content layout with the tab
    /// strip, and the page style block. Child content is passed as RenderFragment lambdas that run
    /// only when the receiving component renders them, so their sequence numbers start again at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TopSideNav>(0);
        // The nav bar holds a send-to-admin button followed by the same GetInvoices component that
        // the Invoices tab renders.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(nav =>
        {
            AddButton<SWhiteButton>(nav, "Send invoices to Admin", OnSendInvoicesToAdminClicked);
            nav.AddMarkupContent(5, " ");
            AddGetInvoices(nav);
        }));
        builder.CloseComponent();

        builder.OpenComponent<HeaderContentFooterLayout>(2);
        builder.AddAttribute(3, "HeaderContent", (RenderFragment)(header => header.AddMarkupContent(0, "<h1>Components test</h1>")));
        // BuildTabs is passed as a method group, so the whole tab strip is rebuilt from the
        // current field values every time the layout renders its main content.
        builder.AddAttribute(4, "MainContent", (RenderFragment)BuildTabs);
        builder.CloseComponent();

        builder.AddMarkupContent(5, PageStyle);
    }

    /// <summary>
    /// Each tab goes through AddTab, which opens a region keyed by the index given here. Keep these
    /// indexes distinct when adding or moving a tab so that the regions stay apart.
    /// </summary>
    private void BuildTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<STabStrip>(0);
        builder.AddComponentParameter(1, "Class", "tab");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(tabs =>
        {
            AddTab(tabs, 0, "Buttons / Icons", BuildButtonsTab);
            AddTab(tabs, 1, "Toolbar", BuildToolbarTab);
            AddTab(tabs, 2, "KeyPad - Decimal", BuildDecimalKeyPadTab);
            AddTab(tabs, 3, "KeyPad - PIN", BuildPinKeyPadTab);
            AddTab(tabs, 4, "KeyPad - Input, LegalPerson", BuildKeyPadInputTab);
            AddTab(tabs, 5, "HTile", BuildHTileTab);
            AddTab(tabs, 6, "Invoices", AddGetInvoices);
            AddTab(tabs, 7, "Issued invoices", BuildIssuedInvoicesTab);
            AddTab(tabs, 8, "Payment", BuildPaymentTab);
            AddTab(tabs, 9, "License", BuildLicenseTab);
            AddTab(tabs, 10, "POS Dialogs", BuildPosDialogsTab);
            AddTab(tabs, 11, "Fiscalization", BuildFiscalizationTab);
            AddTab(tabs, 12, "Invoice synchronisation", BuildSynchronisationTab);
            AddTab(tabs, 13, "Email", BuildEmailTab);
            AddTab(tabs, 14, "Splitter layout", BuildSplitterTab);
            AddTab(tabs, 15, "Row layout", BuildRowLayoutTab);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows one button of each colour component, centred on the screen. Only the first uses
    /// cssClass, and none has a click handler, so AddButton leaves out both OnClick and, apart from
    /// the first, Class.
    /// </summary>
    private void BuildButtonsTab(RenderTreeBuilder builder)
    {
        AddScreenCenter(builder, content =>
        {
            AddButton<SPrimaryButton>(content, "!", cssClass: "circleButton");
            content.AddMarkupContent(5, " ");
            AddButton<SPrimaryButton>(content, "Raldarex Primary Blue");
            content.AddMarkupContent(5, " ");
            AddButton<SWhiteButton>(content, "Raldarex White");
            content.AddMarkupContent(5, " ");
            AddButton<SGreenButton>(content, "Raldarex Green");
            content.AddMarkupContent(5, " ");
            AddButton<SRedButton>(content, "Raldarex Red");
        });
    }

    private void BuildToolbarTab(RenderTreeBuilder builder)
    {
        // The wrapper is sized to the viewport width, so both toolbars take their width from the
        // screen rather than from the content of the tab.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "width:100vw");

        builder.OpenComponent<SToolbar>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(toolbar =>
        {
            // Both toolbars reuse the same dialog handlers, so the same dialog can be opened from
            // buttons of different colours and positions.
            AddToolBarButton<SPrimaryToolBarButton>(toolbar, "Test dialog", OnTestDialogClicked, (FontIcon)141);
            AddToolBarButton<SPrimaryToolBarButton>(toolbar, "Test dialog 2", OnTestDialog2Clicked, (FontIcon)163);
            AddToolBarButton<SWhiteToolBarButton>(toolbar, "MessageBox", OnTestDialog3Clicked, (FontIcon)163, SToolbarButtonBase.SToolBarItemOverflow.Overflow);
            // With no handler these buttons are display-only. Overflow keeps them in the overflow
            // menu.
            AddToolBarButton<SWhiteToolBarButton>(toolbar, "Test Btn 4", null, (FontIcon)173, SToolbarButtonBase.SToolBarItemOverflow.Overflow);
            AddToolBarButton<SPrimaryToolBarButton>(toolbar, "Remove", null, (FontIcon)138, SToolbarButtonBase.SToolBarItemOverflow.Overflow);
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(4, " ");

        // The second toolbar is the only place where OnTestDialog3GridClicked is wired to a
        // button.
        builder.OpenComponent<SToolbar>(5);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(toolbar =>
        {
            AddToolBarButton<SRedToolBarButton>(toolbar, "Test dialog", OnTestDialogClicked, (FontIcon)141);
            AddToolBarButton<SGreenToolBarButton>(toolbar, "Test dialog 2", OnTestDialog2Clicked, (FontIcon)163);
            AddToolBarButton<SGreenToolBarButton>(toolbar, "Test dialog 3 (grid)", OnTestDialog3GridClicked, (FontIcon)163);
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// The keypad is limited to two decimals. On confirm, OnValueConfirmed shows the value as text,
    /// integer and decimal, so the three readings can be compared.
    /// </summary>
    private void BuildDecimalKeyPadTab(RenderTreeBuilder builder)
    {
        AddScreenCenter(builder, content =>
        {
            content.OpenComponent<NumericKeyPad>(0);
            content.AddComponentParameter(1, "ValueCaption", "Vnesi vrednost");
            content.AddComponentParameter(2, "OnValueConfirmed", EventCallback.Factory.Create<NumericKeyPadValue>(this, OnValueConfirmed));
            content.AddComponentParameter(3, "NumberOfDecimals", 2);
            content.AddAttribute(4, "ChildContent", (RenderFragment)(caption => caption.AddMarkupContent(0, "<h2>Test vrednosti z 2 decimalkama</h2>")));
            content.CloseComponent();
        });
    }

    /// <summary>
    /// The same NumericKeyPad in PIN form, with negatives off and PasswordMode on. It shares
    /// OnValueConfirmed with the decimal tab, so the confirmed value, including its text form,
    /// appears in the message box.
    /// </summary>
    private void BuildPinKeyPadTab(RenderTreeBuilder builder)
    {
        AddScreenCenter(builder, content =>
        {
            content.OpenComponent<NumericKeyPad>(0);
            content.AddComponentParameter(1, "AllowNegative", false);
            content.AddComponentParameter(2, "PasswordMode", true);
            content.AddComponentParameter(3, "ValueCaption", "Vnesi PIN številko");
            content.AddComponentParameter(4, "OnValueConfirmed", EventCallback.Factory.Create<NumericKeyPadValue>(this, OnValueConfirmed));
            content.AddAttribute(5, "ChildContent", (RenderFragment)(caption =>
            {
                caption.AddMarkupContent(0, "<h2>Blagajna št.1</h2>\r\n");
                caption.AddMarkupContent(1, "<h6><span style=\"color:lightgray\">demo PIN:</span> 123</h6>");
            }));
            content.CloseComponent();
        });
    }

    /// <summary>
    /// LegalPersonSearch receives the sample partner built in OnInitializedAsync as its selected
    /// value. Its tuple callback is unpacked into the two arguments of OnSelectPartner.
    /// </summary>
    private void BuildKeyPadInputTab(RenderTreeBuilder builder)
    {
        AddScreenCenter(builder, content =>
        {
            content.OpenComponent<SNumericKeyPadInput>(0);
            content.CloseComponent();
            content.AddMarkupContent(1, " ");
            content.OpenElement(2, "div");
            content.AddAttribute(3, "style", "width:600px");
            content.OpenComponent<LegalPersonSearch>(4);
            content.AddComponentParameter(5, "OnSelect", EventCallback.Factory.Create<(LegalPersonInfoDto, LegalPersonSelectionType)>(this, partner => OnSelectPartner(partner.Item1, partner.Item2)));
            content.AddComponentParameter(6, "SelectedValue", LegalPerson);
            content.AddComponentParameter(7, "IsSelectedValueNew", true);
            content.AddComponentParameter(8, "ShowAddButton", true);
            content.CloseComponent();
            content.CloseElement();
        });
    }

    /// <summary>
    /// SelectedItemId, preset in InitializeHTiles, decides which tile starts selected. A click goes
    /// to OnTileClicked, which echoes the tile's text.
    /// </summary>
    private void BuildHTileTab(RenderTreeBuilder builder)
    {
        AddScreenCenter(builder, content =>
        {
            content.OpenComponent<HTiles>(0);
            content.AddComponentParameter(1, "Model", HTilesModel);
            content.AddComponentParameter(2, "OnTileClicked", EventCallback.Factory.Create<HTileItem>(this, OnTileClicked));
            content.CloseComponent();
        });
    }

    /// <summary>
    /// Only ShowPreview is set; no state from this page is passed to the invoice container.
    /// </summary>
    private void BuildIssuedInvoicesTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<InvoiceContainer>(0);
        builder.AddComponentParameter(1, "ShowPreview", true);
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out a floated 75%/25% split. The payment methods go on the left; the finished-invoice
    /// panel, the payment summary and the void confirmation go on the right. The POS terminal
    /// callback does nothing and CanAcceptCash always returns true, so no terminal or cash-limit
    /// logic runs from this page.
    /// </summary>
    private void BuildPaymentTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "width:75%; float: left;");
        builder.OpenComponent<RegisterPaymentMethods>(2);
        builder.AddComponentParameter(3, "ViewModel", PaymentMethodsModel);
        builder.AddComponentParameter(4, "OnPaymentEntered", EventCallback.Factory.Create<RegisterInvoicePayment>(this, OnPaymentEntered));
        builder.AddComponentParameter(5, "OnInitializePosTerminalPayment", new Action<decimal, Action<RegisterInvoicePayment>, Action>((_, _, _) => { }));
        builder.AddComponentParameter(6, "CanAcceptCash", new Func<decimal, bool, Task<bool>>((_, _) => Task.FromResult(true)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(7, " ");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "style", "width:25%; float: right;");
        builder.OpenComponent<InvoiceFinished>(10);
        builder.AddComponentParameter(11, "InvoiceNumber", "7");
        builder.CloseComponent();
        builder.AddMarkupContent(12, " ");
        builder.OpenComponent<RegisterInvoiceSummary>(13);
        builder.AddComponentParameter(14, "ViewModel", PaymentSummaryModel);
        // Removal events arrive as the payment row id and are handled by OnPaymentDeleted.
        builder.AddComponentParameter(15, "OnPaymentRemoved", EventCallback.Factory.Create<string>(this, OnPaymentDeleted));
        builder.AddComponentParameter(16, "Currency", "€");
        builder.CloseComponent();
        builder.AddMarkupContent(17, " ");
        builder.OpenComponent<ConfirmVoidInvoice>(18);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Four toolbar actions drive the license handlers. The three disabled pickers below only
    /// display the fields those handlers set, and they refresh because each handler is an
    /// EventCallback on this component.
    /// </summary>
    private void BuildLicenseTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SToolbar>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(toolbar =>
        {
            AddToolBarButton<SWhiteToolBarButton>(toolbar, "Pridobi", GetLicenses);
            AddToolBarButton<SWhiteToolBarButton>(toolbar, "Izbriši", DeleteLicenses);
            AddToolBarButton<SWhiteToolBarButton>(toolbar, "Preveri", CheckLicenses);
            AddToolBarButton<SWhiteToolBarButton>(toolbar, "SetClientVersion", SetClientVersion);
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(2, "\r\nDatum preverjanja licence: ");
        // Value, setter and expression are passed separately because the Telerik picker takes the
        // Value, ValueChanged and ValueExpression parameters that @bind-Value would otherwise
        // generate.
        AddReadOnlyDateTimePicker(builder, 3, LicenseCheckTime, value => LicenseCheckTime = value, () => LicenseCheckTime);
        builder.AddMarkupContent(4, "<br>\r\nDatum blokiranja licence: ");
        AddReadOnlyDateTimePicker(builder, 5, LicenseBlockTime, value => LicenseBlockTime = value, () => LicenseBlockTime);
        builder.AddMarkupContent(6, "<br>\r\nČas na serverju ob preverjanju: ");
        AddReadOnlyDateTimePicker(builder, 7, ServerTime, value => ServerTime = value, () => ServerTime);
        builder.AddMarkupContent(8, "<br>");
    }

    /// <summary>
    /// Each button opens one IPosDialogService dialog filled with fixed sample data; the handlers
    /// only await the dialogs.
    /// </summary>
    private void BuildPosDialogsTab(RenderTreeBuilder builder)
    {
        AddButton<SWhiteButton>(builder, "Enter item price", EnterItemPrice);
        builder.AddMarkupContent(5, " ");
        AddButton<SWhiteButton>(builder, "Enter serial number", EnterSerialNumber);
        builder.AddMarkupContent(5, " ");
        AddButton<SWhiteButton>(builder, "Select invoice VAT liability", SelectTaxpayer);
        builder.AddMarkupContent(5, " ");
        AddButton<SWhiteButton>(builder, "Connect invoice", InvoiceConnect);
        builder.AddMarkupContent(5, " ");
        AddButton<SWhiteButton>(builder, "Additional data", AdditionalData);
    }

    /// <summary>
    /// Reuses the page's header/content/footer layout. Certificate selection goes in the header,
    /// the FURS ping in the body and the register report dialog in the footer.
    /// </summary>
    private void BuildFiscalizationTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HeaderContentFooterLayout>(0);
        builder.AddAttribute(1, "HeaderContent", (RenderFragment)(header =>
        {
            header.OpenComponent<CertificateSelectionContainer>(0);
            header.CloseComponent();
        }));
        builder.AddAttribute(2, "MainContent", (RenderFragment)(main => AddButton<SWhiteButton>(main, "Ping FURS Server", PingServer)));
        builder.AddAttribute(3, "FooterContent", (RenderFragment)(footer => AddButton<SWhiteButton>(footer, " Test Register Report", RegisterReport)));
        builder.CloseComponent();
    }

    /// <summary>
    /// The grid pulls its rows through OnLoadDataToSend, which swaps in a new InvoiceListModel. The
    /// captured InvoiceList reference lets the send button reload the grid afterwards, and Country
    /// is passed as the enum's default value.
    /// </summary>
    private void BuildSynchronisationTab(RenderTreeBuilder builder)
    {
        AddButton<SWhiteButton>(builder, "Send invoices to Admin", OnSendInvoicesToAdminClicked);
        builder.AddMarkupContent(5, " ");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "style", "height: 95%;");
        builder.OpenComponent<InvoiceList>(8);
        builder.AddComponentParameter(9, "InvoiceListModel", InvoiceListModel);
        builder.AddComponentParameter(10, "OnLoadData", new Func<GridReadEventArgs, Task<InvoiceListModel>>(OnLoadDataToSend));
        builder.AddComponentParameter(11, "Currency", "€");
        builder.AddComponentParameter(12, "Country", default(Country));
        // Captures the rendered grid instance. The cast matches because this capture belongs to
        // the InvoiceList frame opened just above.
        builder.AddComponentReferenceCapture(13, component => InvoiceList = (InvoiceList)component);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Four text boxes and a text area write straight into EmailModel and To through their
    /// ValueChanged callbacks, and the Send and Test buttons then read those values. The status
    /// span shows EmailStatus as TestEmail last set it.
    /// </summary>
    private void BuildEmailTab(RenderTreeBuilder builder)
    {
        AddTextBox(builder, 10, "Sender name", EmailModel.SenderName, value => EmailModel.SenderName = value);
        builder.AddMarkupContent(11, " ");
        AddTextBox(builder, 12, "Sender email", EmailModel.SenderEmail, value => EmailModel.SenderEmail = value);
        builder.AddMarkupContent(13, " ");
        AddTextBox(builder, 14, "To", To, value => To = value);
        builder.AddMarkupContent(15, " ");
        AddTextBox(builder, 16, "Subject", EmailModel.Subject, value => EmailModel.Subject = value);
        builder.AddMarkupContent(17, " ");

        builder.OpenComponent<TelerikTextArea>(18);
        builder.AddComponentParameter(19, "Placeholder", "Body");
        builder.AddComponentParameter(20, "Value", EmailModel.Body);
        // Each change replaces EmailModel.Body. Because the callback's receiver is this component,
        // the page re-renders and passes the new body back in as Value.
        builder.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => EmailModel.Body = value));
        builder.AddComponentParameter(22, "ValueExpression", (Expression<Func<string>>)(() => EmailModel.Body));
        builder.CloseComponent();
        builder.AddMarkupContent(23, " ");

        AddButton<SGreenButton>(builder, "Send email", SendEmail);
        builder.AddMarkupContent(24, " ");
        AddButton<SGreenButton>(builder, "Test email", TestEmail);
        builder.AddMarkupContent(25, " ");

        builder.OpenElement(26, "span");
        builder.AddContent(27, EmailStatus);
        builder.CloseElement();
    }

    private void BuildSplitterTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<LeftRightLayoutSplitter>(0);
        builder.AddAttribute(1, "LeftContent", (RenderFragment)(left => left.AddMarkupContent(0, "LEVO")));
        builder.AddAttribute(2, "RightContent", (RenderFragment)(right => right.AddMarkupContent(0, "DESNO")));
        builder.CloseComponent();
    }

    /// <summary>
    /// The foreach variable is fresh on every iteration, so each Row lambda keeps its own letter
    /// and the rows read A through E.
    /// </summary>
    private void BuildRowLayoutTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MultiRowLayout>(0);
        builder.AddAttribute(1, "Rows", (RenderFragment)(rows =>
        {
            foreach (var text in new[] { "A", "B", "C", "D", "E" })
            {
                rows.OpenComponent<Row>(0);
                rows.AddAttribute(1, "ChildContent", (RenderFragment)(row => row.AddContent(0, text)));
                rows.CloseComponent();
                rows.AddMarkupContent(2, " ");
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shared by the nav bar and the Invoices tab, so both instances report to the same OnGetItems
    /// and OnGetItemCallback handlers.
    /// </summary>
    private void AddGetInvoices(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GetInvoices>(0);
        builder.AddComponentParameter(1, "OnGetAllItems", EventCallback.Factory.Create<List<InvoiceDto>>(this, OnGetItems));
        builder.AddComponentParameter(2, "OnGetItemCallback", EventCallback.Factory.Create<InvoiceDto>(this, OnGetItemCallback));
        builder.CloseComponent();
    }

    /// <summary>
    /// Opening a region at the caller's sequence gives each tab its own sequence space. The fixed
    /// numbers 0 to 2 inside can then repeat for every tab without being confused with the frames
    /// of a neighbouring tab.
    /// </summary>
    private static void AddTab(RenderTreeBuilder builder, int sequence, string title, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TabStripTab>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddAttribute(2, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wraps the given content in ScreenCenter; used by the tabs that show a single centred demo.
    /// </summary>
    private static void AddScreenCenter(RenderTreeBuilder builder, RenderFragment content)
    {
        builder.OpenComponent<ScreenCenter>(0);
        builder.AddAttribute(1, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Class and OnClick are added only when given, so a button without a handler gets no OnClick
    /// parameter at all. The text is rendered as child content. Each parameter keeps a fixed
    /// sequence number whether or not the earlier ones were added, and the callback is created with
    /// this page as receiver, so the page re-renders after onClick completes.
    /// </summary>
    private void AddButton<TButton>(RenderTreeBuilder builder, string text, Func<Task>? onClick = null, string? cssClass = null)
        where TButton : IComponent
    {
        builder.OpenComponent<TButton>(0);
        if (cssClass != null)
        {
            builder.AddComponentParameter(1, "Class", cssClass);
        }
        if (onClick != null)
        {
            builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        }
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Follows the same pattern as AddButton and adds an icon and an overflow mode. A null icon or
    /// overflow sets no parameter, so the button component keeps its own default for it.
    /// </summary>
    private void AddToolBarButton<TButton>(
        RenderTreeBuilder builder,
        string text,
        Func<Task>? onClick,
        FontIcon? icon = null,
        SToolbarButtonBase.SToolBarItemOverflow? overflow = null)
        where TButton : IComponent
    {
        builder.OpenComponent<TButton>(0);
        if (icon != null)
        {
            // Unwraps the nullable icon so the component receives a plain FontIcon value.
            builder.AddComponentParameter(1, "Icon", icon.Value);
        }
        if (onClick != null)
        {
            builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        }
        if (overflow != null)
        {
            builder.AddComponentParameter(3, "Overflow", overflow);
        }
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each text box sits in a region at the caller's sequence, so the email tab can place several
    /// boxes that share the same inner numbering. The plain setter is wrapped by
    /// EventCallback.Factory, which triggers a re-render with the new value.
    /// </summary>
    private void AddTextBox(RenderTreeBuilder builder, int sequence, string placeHolder, string? value, Action<string> setValue)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<STextBox>(0);
        builder.AddComponentParameter(1, "PlaceHolder", placeHolder);
        builder.AddComponentParameter(2, "Value", value);
        builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create(this, setValue));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Enabled is false, so the picker only displays the value, yet it still receives the full
    /// binding triple.
    /// </summary>
    private void AddReadOnlyDateTimePicker(
        RenderTreeBuilder builder,
        int sequence,
        DateTime? value,
        Action<DateTime?> setValue,
        Expression<Func<DateTime?>> valueExpression)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TelerikDateTimePicker<DateTime?>>(0);
        builder.AddComponentParameter(1, "Width", "300px");
        builder.AddComponentParameter(2, "Enabled", false);
        builder.AddComponentParameter(3, "Value", value);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create(this, setValue));
        builder.AddComponentParameter(5, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// A tile with null text produces a message with an empty body instead of passing null.
    /// </summary>
    protected async Task OnTileClicked(HTileItem tileitem)
    {
        await DialogService.ShowMessageBox("Selected info", tileitem.Text ?? "");
    }

    /// <summary>
    /// Runs once per component instance before the first render. It fills the tiles and the summary
    /// price, copies the license dates from the current POS device when there is one (otherwise
    /// they stay null), and builds the sample partner. It returns the base task without awaiting,
    /// because none of its steps is asynchronous.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        InitializeHTiles();
        InitializePaymentSummary();
        if (AppContext.Context.CurrentPosDevice != null)
        {
            LicenseCheckTime = AppContext.Context.CurrentPosDevice.LicenseCheckDate;
            LicenseBlockTime = AppContext.Context.CurrentPosDevice.DecryptedLicenseBlockedDate;
        }

        LegalPerson = new LegalPersonDto
        {
            Id = "1",
            Name = "Testni partner",
            Address = "Testni naslov",
            StreetNumber = "1",
            City = "Kraj",
            PostCode = "1000",
            CountryCode = "1",
            RegistrationNumber = "12345678",
            VatNumber = "12345678",
            VATLiability = VATLiability.JavnaUstanova
        };

        return base.OnInitializedAsync();
    }

    /// <summary>
    /// Adds four tiles with ids 0 to 3. Selecting id "1" makes the second tile, not the first,
    /// start selected.
    /// </summary>
    private void InitializeHTiles()
    {
        HTilesModel.Items.Add(new HTileItem { Id = "0", Text = "Vsi artikli" });
        HTilesModel.Items.Add(new HTileItem { Id = "1", Text = "Rože" });
        HTilesModel.Items.Add(new HTileItem { Id = "2", Text = "Šopki" });
        HTilesModel.Items.Add(new HTileItem { Id = "3", Text = "Dekoracija" });

        HTilesModel.SelectedItemId = "1";
    }

    private void InitializePaymentSummary()
    {
        PaymentSummaryModel.Price = 1.8m;
    }

    /// <summary>
    /// A null partner shows nothing. Otherwise the message joins the partner's name, its
    /// ResponseType and the way the partner was chosen.
    /// </summary>
    protected async Task OnSelectPartner(LegalPersonInfoDto? selectedPartner, LegalPersonSelectionType legalPersonSelectionType)
    {
        if (selectedPartner != null)
        {
            await DialogService.ShowMessageBox(
                "Selected info",
                $"{selectedPartner.Name} ({selectedPartner.ResponseType}), selection type: {legalPersonSelectionType}");
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// Opens ServiceScopeTest with four footer buttons and awaits the Result the dialog reference
    /// exposes. The two disabled buttons share the id CustomButton2 and are placed in the overflow
    /// menu.
    /// </summary>
    protected async Task OnTestDialogClicked()
    {
        await DialogService.Show<ServiceScopeTest>("Test Dialog", options =>
        {
            options.AddPrimaryFooterButton(btn =>
            {
                btn.ButtonId = SDialogButtonId.CustomButton1;
                btn.Text = "Shrani";
            });

            options.AddWhiteFooterButton(btn =>
            {
                btn.ButtonId = SDialogButtonId.Cancel;
                btn.Text = "Prekliči";
            });

            options.AddWhiteFooterButton(btn =>
            {
                btn.ButtonId = SDialogButtonId.CustomButton2;
                btn.Text = "Disabled white";
                btn.Enabled = false;
                btn.Overflow = SToolbarButtonBase.SToolBarItemOverflow.Overflow;
            });

            options.AddPrimaryFooterButton(btn =>
            {
                btn.ButtonId = SDialogButtonId.CustomButton2;
                btn.Text = "Disabled primary";
                btn.Enabled = false;
                btn.Overflow = SToolbarButtonBase.SToolBarItemOverflow.Overflow;
            });
        }).Result;
    }

    /// <summary>
    /// Shows the same dialog content in a compact style: no header, 440px wide, no content border,
    /// no footer shading and a rounded footer. It has two outlined bold buttons without shadow.
    /// </summary>
    protected async Task OnTestDialog2Clicked()
    {
        await DialogService.Show<ServiceScopeTest>("Test Dialog 2", options =>
        {
            options.Header = false;
            options.Width = "440px";
            options.ShowContentBorder = false;
            options.UseFooterBackgroundShading = false;
            options.FooterBottomBorderRounded = true;

            options.AddWhiteFooterButton(btn =>
            {
                btn.ButtonId = SDialogButtonId.CustomButton1;
                btn.Text = "Shrani";
                btn.FillMode = SDialogButtonFillMode.Outline;
                btn.Shadow = false;
                btn.BoldFont = true;
            });

            options.AddWhiteFooterButton(btn =>
            {
                btn.ButtonId = SDialogButtonId.Cancel;
                btn.Text = "Prekliči";
                btn.FillMode = SDialogButtonFillMode.Outline;
                btn.Shadow = false;
                btn.BoldFont = true;
            });
        }).Result;
    }

    /// <summary>
    /// The first delegate supplies component parameters, passing an ItemDto with id 001232 to the
    /// dialog content under the name Item. The second delegate adds the standard confirm/cancel
    /// pair.
    /// </summary>
    protected async Task OnTestDialog3GridClicked()
    {
        await DialogService.Show<ItemInventoryByWarehousesDialogContent>(
            "Test Dialog 2", 
            op =>
            {
                op.Add("Item", new ItemDto{ Id = "001232" });
            },
            options =>
        {
            options.AddConfirmCancelButton();
        }).Result;
    }

    /// <summary>
    /// Both texts are wrapped in MarkupString, so the tags are rendered as HTML. The second box,
    /// with an empty title, opens only after the first call's awaited task has completed.
    /// </summary>
    protected async Task OnTestDialog3Clicked()
    {
        await DialogService.ShowMessageBox("To je title", new MarkupString( "Html markup: To je <strong>bold</strong>."));
        await DialogService.ShowMessageBox("", new MarkupString("To je MessageBox brez <span style='color:red'><strong>naslova (Title)<strong><span>."));
    }

    /// <summary>
    /// MarkupString keeps the br tags as line breaks instead of escaping them, so the text, integer
    /// and decimal readings appear on separate lines.
    /// </summary>
    private async Task OnValueConfirmed(NumericKeyPadValue value)
    {
        await DialogService.ShowMessageBox("Potrjena vrednost", new MarkupString(
            $"AsText: '{value.ValueAsText}' <br /> AsInt: {value.ValueAsInteger}<br /> AsDecimal: {value.ValueAsDecimal}<br />"));
    }

    private async Task OnGetItems(List<InvoiceDto> items)
    {
        await Task.CompletedTask;
    }

    private async Task OnGetItemCallback(InvoiceDto item)
    {
        await Task.CompletedTask;
    }

    /// <summary>
    /// Sends one SynchronizeInvoiceCommand holding the invoices from the last grid load. It prefers
    /// InvoicesEnumerable and falls back to InvoicesQueryable, and when both are null or empty no
    /// command is sent. The captured grid is asked to reload in either case. For example, after a
    /// load that returned 3 invoices, the command carries those 3.
    /// </summary>
    private async Task OnSendInvoicesToAdminClicked()
    {
        if (InvoiceListModel != null)
        {
            var command = new SynchronizeInvoiceCommand();
            if (InvoiceListModel.InvoicesEnumerable != null && InvoiceListModel.InvoicesEnumerable.Any())
            {
                command.Invoices = InvoiceListModel.InvoicesEnumerable?.ToList();
                await Mediator.Send(command);
            }
            else if (InvoiceListModel.InvoicesQueryable != null && InvoiceListModel.InvoicesQueryable.Any())
            {
                command.Invoices = InvoiceListModel.InvoicesQueryable?.ToList();
                await Mediator.Send(command);
            }

            InvoiceList?.Reload(false);
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// Loads the temp invoices through GetTempInvoicesQuery and stores them as a new
    /// InvoiceListModel. The grid and the send button both use that model, and only its enumerable
    /// side is filled here.
    /// </summary>
    private async Task<InvoiceListModel> OnLoadDataToSend(GridReadEventArgs args)
    {
        var query = new GetTempInvoicesQuery();
        var response = await Mediator.Send(query);
        InvoiceListModel = new InvoiceListModel()
        {
            InvoicesEnumerable = response.Data,
        };
        return InvoiceListModel;
    }

    private async Task OnInvoiceHeaderActionClicked(CardActionResponseModel<InvoiceDto> response)
    {
        await Task.CompletedTask;
    }

    private async Task OnInvoiceFooterActionClicked(CardActionResponseModel<InvoiceDto> response)
    {
        await Task.CompletedTask;
    }

    /// <summary>
    /// Appends the payment to the summary model; the re-render after this callback shows the new
    /// row.
    /// </summary>
    private async Task OnPaymentEntered(RegisterInvoicePayment payment)
    {
        PaymentSummaryModel.AddRow(payment);
        await Task.CompletedTask;
    }

    /// <summary>
    /// Replaces Rows with a new list that keeps every row whose Id differs from the given id. An id
    /// that matches no row leaves the same rows in place.
    /// </summary>
    private async Task OnPaymentDeleted(string id)
    {
        PaymentMethodsModel.Rows = PaymentMethodsModel.Rows.Where(f => !f.Id.Equals(id)).ToList();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Order matters here. SetLicense runs first, then the server time is fetched, and only then
    /// are the dates read back from the current POS device, so the pickers show the device's values
    /// as they stand after the command. ServerTime is set even when there is no current device.
    /// </summary>
    private async Task GetLicenses()
    {
        await SetLicense();
        var time = await GetServerTime();

        if (AppContext.Context.CurrentPosDevice != null)
        {
            LicenseCheckTime = AppContext.Context.CurrentPosDevice.LicenseCheckDate;
            LicenseBlockTime = AppContext.Context.CurrentPosDevice.DecryptedLicenseBlockedDate;
        }

        ServerTime = time;
    }

    /// <summary>
    /// Returns the command's LicenseDto. It returns null when the app context, its Context or the
    /// POS device is missing, or when the response carries no data.
    /// </summary>
    private async Task<LicenseDto?> SetLicense()
    {
        if (AppContext != null && AppContext.Context != null && AppContext.Context.CurrentPosDevice != null)
        {
            SetLicenseDateCommand command = new()
            {
                CompanyID = AppContext.Context.CurrentPosDevice.CompanyID,
                BusinessPremiseID = AppContext.Context.CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = AppContext.Context.CurrentPosDevice.ElectronicDeviceID
            };
            var result = await Mediator.Send(command);
            if (result.Data != null)
            {
                return result.Data;
            }

            return null;
        }

        return null;
    }
    /// <summary>
    /// Sends version "1234" together with the client id. The initializer awaits GetClientId before
    /// the command is sent, and GetClientId throws when its query fails, so a failed lookup ends
    /// this handler with an exception and nothing is sent. Returns false when there is no device,
    /// otherwise the response's Data, which may be null.
    /// </summary>
    private async Task<bool?> SetClientVersion()
    {
        if (AppContext != null && AppContext.Context != null && AppContext.Context.CurrentPosDevice != null)
        {
            SetClientVersionCommand command = new()
            {
                Version = "1234",
                ClientId = await GetClientId(),
                BusinessPremiseID = AppContext.Context.CurrentPosDevice.BusinessPremiseID,
                CompanyID = AppContext.Context.CurrentPosDevice.CompanyID,
                ElectronicDeviceID = AppContext.Context.CurrentPosDevice.ElectronicDeviceID
            };
            var result = await Mediator.Send(command);
            return result.Data;
        }

        return false;
    }

    /// <summary>
    /// Returns the Data of the GetServerTimeQuery response, which GetLicenses stores in ServerTime.
    /// </summary>
    private async Task<DateTime> GetServerTime()
    {
        var query = new GetServerTimeQuery();
        return (await Mediator.Send(query)).Data;
    }

    /// <summary>
    /// Sends ClearLicenseDateCommand for the current device and then reads both dates back from it.
    /// With no device, nothing is sent and the pickers keep their values.
    /// </summary>
    private async Task DeleteLicenses()
    {
        if (AppContext.Context.CurrentPosDevice != null)
        {
            ClearLicenseDateCommand command = new()
            {
                CompanyID = AppContext.Context.CurrentPosDevice.CompanyID,
                BusinessPremiseID = AppContext.Context.CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = AppContext.Context.CurrentPosDevice.ElectronicDeviceID
            };
            await Mediator.Send(command);

            LicenseCheckTime = AppContext.Context.CurrentPosDevice.LicenseCheckDate;
            LicenseBlockTime = AppContext.Context.CurrentPosDevice.DecryptedLicenseBlockedDate;
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// The block-warning dialog is requested before the date test, and the test only decides
    /// whether its result is awaited. It is awaited when there is no current device, or when the
    /// current time is later than LicenseCheckDate, that is when CompareTo returns more than zero.
    /// For example, a check date of yesterday gives a positive result today.
    /// </summary>
    private async Task CheckLicenses()
    {
        var d = DialogService.Show<RegisterBlockDialogContent>(Loc.GetBlockageWarning(), o =>
          {
              o.AddPrimaryFooterButton(btn =>
              {
                  btn.Text = CommonLoc.GetCommonTextClose();
              });
              o.Width = "500px";
          });

        if (AppContext.Context.CurrentPosDevice != null)
        {
            if (DateTime.Now.CompareTo(AppContext.Context.CurrentPosDevice.LicenseCheckDate) > 0)
            {
                await d.Result;
            }
        }
        else
        {
            await d.Result;
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// Opens the price dialog for item "1" with the three optional arguments left null and 2 as the
    /// last argument.
    /// </summary>
    private async Task EnterItemPrice()
    {
        await PosDialogs.GetItemPriceDialog("1", "Testni artikel", null, null, null, 2);
    }

    private async Task EnterSerialNumber()
    {
        await PosDialogs.GetItemSerialNumberDialog("1", "Testni artikel");
    }

    private async Task SelectTaxpayer()
    {
        await PosDialogs.GetInvoiceTaxpayerDialog("Raldarex d.o.o.");
    }

    /// <summary>
    /// Opens the dialog with a sample connection to an invoice stored on the device. IssueDate
    /// takes today's date and IssueTime the current time.
    /// </summary>
    private async Task InvoiceConnect()
    {
        await PosDialogs.GetInvoiceConnectDialog(new InvoiceConnectViewModel
        {
            SaveLocation = (int)RefInvoiceStorage.Device,
            BusinessPremiseId = "Test",
            ElectronicDeviceId = "Test",
            InvoiceNumber = "1",
            IssueDate = DateTime.Today,
            IssueTime = DateTime.Now
        });
    }

    private async Task AdditionalData()
    {
        await PosDialogs.GetAdditionalDataDialog(new InvoiceAdditionalDataModel());
    }

    /// <summary>
    /// Shows a success or a failure text followed by FURSService.Message, which is read only after
    /// Ping has completed.
    /// </summary>
    private async Task PingServer()
    {
        if (await FURSService.Ping())
        {
            await DialogService.ShowMessageBox("Ping", "Povezava do FURS strežnika uspešna \n" + FURSService.Message);
        }
        else
        {
            await DialogService.ShowMessageBox("Ping", "Povezava do FURS strežnika NEuspešna \n" + FURSService.Message);
        }
    }

    /// <summary>
    /// Awaits the report filter dialog's result, so this handler completes only when that task
    /// does.
    /// </summary>
    private async Task RegisterReport()
    {
        await DialogService.Show<RegisterReportDialogContent>("Report filter", o =>
        {
           o.AddConfirmCancelButton();
        }).Result;

        await Task.CompletedTask;
    }

    /// <summary>
    /// Passes EmailModel and three callbacks to EmailService.SendEmail: a consent prompt, a success
    /// message and an error message. Each callback wraps its dialog in InvokeAsync, so the dialog
    /// is shown on the component's dispatcher whichever context the service calls back from.
    /// </summary>
    private async Task SendEmail()
    {
        Func<Task<bool>> requestInteractiveConsent = async () =>
        {
            // Consent counts only when the message box returns true; a false or null result is
            // treated as refusal.
            bool? success = false;
            await InvokeAsync(async () =>
            {
                success = await DialogService.ShowMessageBox(
                    Loc.GetEmailAuthentication(),
                    Loc.GetEmailAfterOAuth(),
                    CommonLoc.GetButtonsbtnContinue(),
                    cancelText: CommonLoc.GetButtonsbtnCancel()
                );
            });

            return await Task.FromResult(success == true);
        };
        // Splits on ';' without trimming. "a;b" gives two entries, "a; b" keeps the leading space
        // in the second, and an empty To gives a list holding one empty string.
        EmailModel.ToEmailAddresses = To.Split(";").ToList();
        await SEmailService.SendEmail(
        EmailModel,
        requestInteractiveConsent,
        async () =>
        {
            await InvokeAsync(async () =>
            {
                await DialogService.ShowMessageBox("Success", "Email was sent successfully!");
            });
        },
        async (string message) =>
        {
            await InvokeAsync(async () =>
            {
                await DialogService.ShowMessageBox("Error", $"Email was not sent: {message}");
            });
        });

        await Task.CompletedTask;
    }

    /// <summary>
    /// The consent prompt here is shown without InvokeAsync. The returned status is written to
    /// EmailStatus for the email tab's span, with null becoming an empty string, and only
    /// MailResultStatus.Success makes the method return true.
    /// </summary>
    private async Task<bool> TestEmail()
    {
        Func<Task<bool>> requestInteractiveConsent = async () => await Task.FromResult((await DialogService.ShowMessageBox(
               Loc.GetEmailAuthentication(),
               Loc.GetEmailAfterOAuth(),
               CommonLoc.GetButtonsbtnContinue(),
               cancelText: CommonLoc.GetButtonsbtnCancel()
           )) == true);

        var response = await SEmailService.TestEmail(requestInteractiveConsent);
        EmailStatus = response?.ToString() ?? string.Empty;

        if (response == MailResultStatus.Success)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Interleaves the two character arrays: even positions take KeyPartOne in order and odd
    /// positions take KeyPartTwo. With 7 and 6 characters the result has 13, where indexes 0, 2 up
    /// to 12 come from the first array and 1, 3 up to 11 from the second. If the second array were
    /// two or more shorter, the unfilled odd slots would stay '\0'. If it were longer, its extra
    /// characters would never be written and the tail would stay '\0'.
    /// </summary>
    public static string AuthKeyPhrase()
    {
        var keyPart1 = KeyPartOne();
        var keyPart2 = KeyPartTwo();
        var result = new char[keyPart1.Length + keyPart2.Length];
        for (int i = 0; i < keyPart1.Length; i++)
        {
            result[i * 2] = keyPart1[i];
            if (keyPart2.Length > i)
                result[(i * 2) + 1] = keyPart2[i];
        }
        return new string(result);
    }
    private static char[] KeyPartOne() => ['<', 'K', 'E', 'Y', '_', '1', '>'];
    private static char[] KeyPartTwo() => ['<', 'K', 'E', 'Y', '2', '>'];
    /// <summary>
    /// Throws a plain Exception carrying the query's error lines when the query does not succeed. A
    /// successful response with null Data yields an empty string.
    /// </summary>
    private async Task<string> GetClientId()
    {
        var query = new GetClientIdQuery();
        var result = await Mediator.Send(query);
        if (!result.Succeeded)
        {
            throw new Exception(result.ErrorLines);
        }
        return result.Data ?? "";
    }
}
#pragma warning restore BL0006 // Do not use RenderTree types
