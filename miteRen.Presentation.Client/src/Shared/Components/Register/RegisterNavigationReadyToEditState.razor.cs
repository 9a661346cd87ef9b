/*
 * Renders the register screen while an invoice is open for editing. A resizable left/right split
 * shows navigation status, the cashier and the item catalogue on the left, and the invoice header,
 * customer fields, line items and the issue or confirm/void buttons on the right. BuildRenderTree
 * builds the tree by hand, reads almost everything from the cascaded InvoiceModel, and writes
 * captured child component references back onto that model so other code can reach them.
 * Initialization loads the document, layout settings and document number in parallel, and starts a
 * background task that refreshes the unsynchronized and unfiscalized invoice lists and may
 * refiscalize once per model. Rendering happens only when ShouldRerender is set before
 * StateHasChanged. DisposeAsync undoes the JavaScript registration and event subscription made
 * during initialization.
 */
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Common.UI.Shared.Layout.LeftRightLayout;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.Email;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.FontIcons;
using miteRen.Common.Models.Email;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using System.Linq;
using AutoMapper;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    /// <summary>
    /// Component for the register's ready-to-edit state. It also handles scanned barcodes,
    /// refiscalization and synchronization prompts, voiding and e-mailing the last finished
    /// invoice, and logging the cashier out.
    /// </summary>
    public class RegisterNavigationReadyToEditState : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// One-shot render permission consumed by ShouldRender. Other components reach this
        /// instance through InvoiceModel.RegisterNavigationContainer and set it to true before
        /// asking for a render. Without it, StateHasChanged produces no output after the first
        /// render.
        /// </summary>
        public bool ShouldRerender { get; set; }

        /// <summary>
        /// Set by reference capture when InvoiceItems renders; it stays null until then. Only one
        /// of the AddInvoiceItems call sites renders at a time, so this points at whichever grid is
        /// currently shown.
        /// </summary>
        public InvoiceItems InvoiceItemsRef { get; set; }
        public LeftRightLayoutSplitter LayoutRef { get; set; }

        /// <summary>
        /// Captured during render and copied onto InvoiceModel.RegisterHeader after the first
        /// render, because it is still null while OnInitializedAsync runs.
        /// </summary>
        public RegisterInvoiceHeader RegisterInvoiceHeaderRef { get; set; }
        /// <summary>
        /// Captured only while Row3 renders the login form, that is, in the Login register state.
        /// </summary>
        public InvoiceLogin InvoiceLogin { get; set; }

        /// <summary>
        /// Drives the Visible parameter of the full-screen loader overlay. RunRefiskalization sets
        /// it around the refiscalization call and also resets it on failure.
        /// </summary>
        bool FiscalizationRunning { get; set; }

        /// <summary>
        /// Set on the first render; ClearLastPrintedInvoice does nothing until it is true.
        /// </summary>
        private bool Rendered { get; set; }
        /// <summary>
        /// Re-entry guard for OnVoidInvoiceClicked; it also disables the void button in
        /// ConfirmVoidInvoice while true.
        /// </summary>
        private bool VoidInvoiceNavigationInProgress { get; set; }
        /// <summary>
        /// False whenever the model, its ParameterLoader or its CommonParameters is null, so the
        /// document field and its taller header row are then left out.
        /// </summary>
        private bool IsInvoiceDocumentFieldEnabled => InvoiceModel?.ParameterLoader?.CommonParameters?.EnableInvoiceDocumentField ?? false;

        private bool _isInvoiceRefreshing;
        /// <summary>
        /// Read by the render code to add a DEMO label and to hide the fiscalization and
        /// synchronization buttons.
        /// </summary>
        private readonly bool IsDemo;

        /// <summary>
        /// Switches the status row between a spinner and the fiscalization and sync buttons.
        /// </summary>
        private bool IsInvoiceRefreshing
        {
            get => _isInvoiceRefreshing;
            // Besides storing the value, the setter asks the ready-to-edit state registered on the
            // navigation container to Refresh. Refresh sets ShouldRerender and schedules a render,
            // so the spinner appears or disappears. InvoiceModel is dereferenced without a null
            // check here, so it must be supplied before the first assignment.
            set
            {
                _isInvoiceRefreshing = value;

                InvoiceModel.RegisterNavigationContainer?.RegisterNavigationReadyToEditState?.Refresh();
            }
        }

        /// <summary>
        /// Shared state for the whole register. Much of the render code dereferences it without
        /// null checks (for example the splitter's Locked and the overlay Text), so rendering
        /// requires it.
        /// </summary>
        [CascadingParameter]
        public RegisterInvoiceViewModel InvoiceModel { get; set; }
        /// <summary>
        /// Raised by the burger-menu button in the status row.
        /// </summary>
        [Parameter]
        public EventCallback OnNavigationClicked { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }
        [Inject]
        private ICommonParametersLoader ParameterLoader { get; set; }
        [Inject]
        private ILogger Logger { get; set; }
        [Inject]
        private IMapper Mapper { get; set; }
        [Inject]
        private EmailService EmailService { get; set; }
        [Inject]
        private CommonLocalizer CommonLoc { get; set; }

        [Inject]
        private ClientLocalizer Loc { get; set; }
        [Inject]
        private ISDialogService DialogService { get; set; }
        [Inject]
        private IPosDialogService PosDialogs { get; set; }
        [Inject]
        private RegisterLayoutService layoutService { get; set; }
        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        /// <summary>
        /// Builds the splitter, the fiscalization overlay, the hidden serial reader and an inline
        /// style block. The sequence numbers are fixed per call site. AddInvoiceItems and AddLoader
        /// take a base number and use it plus the next four, so callers leave gaps of five.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LeftRightLayoutSplitter>(0);
            builder.AddComponentParameter(1, "OnResize", EventCallback.Factory.Create<LeftRightSplitterResizeEventArgs>(this, OnLayoutSplitterResized));
            // The && binds tighter than ||, so the splitter is locked when view editing is not
            // allowed, or on mobile unless view-edit mode is on. For example, a desktop with
            // AllowViewEditing true is unlocked.
            builder.AddComponentParameter(2, "Locked", !InvoiceModel.AllowViewEditing || MobileHelper.IsMobile && !ParameterLoader.IsViewEditMode);
            builder.AddComponentParameter(3, "LeftWidth", layoutService.ReadyToEditLeftSideWidth);
            // Dragging writes the width straight to layoutService; it is persisted only by
            // OnLayoutSplitterResized.
            builder.AddComponentParameter(4, "LeftWidthChanged", EventCallback.Factory.Create<string>(this, value => layoutService.ReadyToEditLeftSideWidth = value));
            builder.AddAttribute(5, "LeftContent", (RenderFragment)(left =>
            {
                left.OpenComponent<RegisterLayoutLeft>(6);
                left.AddComponentParameter(7, "LayoutHeight", "calc(100vh / var(--zoom))");
                left.AddAttribute(8, "Row1", (RenderFragment)(row => { }));
                left.AddAttribute(9, "Row2", (RenderFragment)(row =>
                {
                    row.OpenElement(10, "p");
                    row.AddAttribute(11, "class", "register-row register-status-row");
                    row.OpenComponent<SFlatButton>(12);
                    row.AddComponentParameter(13, "Class", "btn-menu");
                    row.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNavigationClicked));
                    // The menu button is disabled in the Payment, CompoundEdit,
                    // TechnicalCorrection and Login states and enabled in every other state.
                    row.AddComponentParameter(15, "Enabled", RegisterStateViewModel.RegisterState != RegisterInvoiceState.Payment
                        && RegisterStateViewModel.RegisterState != RegisterInvoiceState.CompoundEdit
                        && RegisterStateViewModel.RegisterState != RegisterInvoiceState.TechnicalCorrection
                        && !(RegisterStateViewModel.RegisterState == RegisterInvoiceState.Login));
                    row.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
                        content.AddMarkupContent(17, "<img src=\"_content/miteRen.Common.UI/ico/burger-menu.svg\" class=\"menu-button-icon\">")));
                    row.CloseComponent();
                    row.AddMarkupContent(18, "\r\n                    ");
                    row.OpenElement(19, "span");
                    row.AddAttribute(20, "class", "navigationTitle");
                    row.AddContent(21, InvoiceModel.RegisterCaption);
                    row.CloseElement();

                    // The technical-correction title takes precedence; the view-edit title appears
                    // only when no technical correction is running, so at most one red title is
                    // shown.
                    if (InvoiceModel != null && RegisterStateViewModel.IsTechnicalCorrection)
                    {
                        row.OpenElement(22, "span");
                        row.AddAttribute(23, "class", "navigationTitle redTitle");
                        row.AddContent(24, Loc.GetAdminPanelServiceModuleActionsTechnicalCorrectionTitle());
                        row.CloseElement();
                    }
                    else if (ParameterLoader.IsViewEditMode)
                    {
                        row.OpenElement(25, "span");
                        row.AddAttribute(26, "class", "navigationTitle redTitle");
                        row.AddContent(27, Loc.GetAdminPanelServiceModuleActionsViewEditModeTitle());
                        row.CloseElement();
                    }

                    if (IsDemo)
                        row.AddMarkupContent(28, "<span class=\"navigationTitle redTitle\">DEMO</span>");

                    row.OpenComponent<Clock>(29);
                    row.CloseComponent();

                    // While the unsynchronized and unfiscalized lists refresh, a single spinner
                    // replaces both the fiscalization and the sync buttons.
                    if (IsInvoiceRefreshing)
                    {
                        AddLoader(row, 30);
                    }
                    else
                    {
                        // The red fiscalization warning appears only when the model supplies a
                        // non-empty FiskalCaption. Clicking it opens the refiscalization prompt in
                        // RefiscalizeInvoices.
                        if (InvoiceModel != null && !string.IsNullOrEmpty(InvoiceModel.FiskalCaption) && !IsDemo)
                        {
                            row.OpenComponent<SWhiteButton>(35);
                            row.AddComponentParameter(36, "Class", "btn-fiskal");
                            row.AddComponentParameter(37, "Title", InvoiceModel.FiskalCaption);
                            row.AddComponentParameter(38, "Shadow", false);
                            row.AddComponentParameter(39, "FillMode", "flat");
                            row.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefiscalizeInvoices));
                            row.AddAttribute(41, "ChildContent", (RenderFragment)(content =>
                                content.AddMarkupContent(42, "<img style=\"width: 28px; height: 28px;\" src=\"_content/miteRen.Common.UI/ico/red-exclamation-mark.svg\">")));
                            row.CloseComponent();
                        }

                        if (InvoiceModel != null)
                        {
                            // A running synchronization shows a spinner in place of the sync
                            // button. Otherwise the button appears only when
                            // SynchronizationCaption is non-empty.
                            if (InvoiceModel.SynchronizationWrapper.IsRunning)
                            {
                                AddLoader(row, 43);
                            }
                            else if (!string.IsNullOrEmpty(InvoiceModel.SynchronizationCaption) && !IsDemo)
                            {
                                row.OpenComponent<SWhiteButton>(48);
                                row.AddComponentParameter(49, "Class", "btn-sync");
                                row.AddComponentParameter(50, "Title", InvoiceModel.SynchronizationCaption);
                                row.AddComponentParameter(51, "Shadow", false);
                                row.AddComponentParameter(52, "FillMode", "flat");
                                row.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SynchronizeInvoices));
                                row.AddAttribute(54, "ChildContent", (RenderFragment)(content =>
                                {
                                    content.OpenComponent<TelerikIcon>(55);
                                    content.AddComponentParameter(56, "Icon", (FontIcon)114);
                                    content.AddComponentParameter(57, "Size", "28px");
                                    content.AddComponentParameter(58, "ThemeColor", "white");
                                    content.CloseComponent();
                                }));
                                row.CloseComponent();
                            }
                        }
                    }
                    // Closes the status paragraph opened at the start of Row2.
                    row.CloseElement();

                    // Shows the logged-in cashier's name. Clicking it triggers the logout menu
                    // item through OnCashierClick.
                    if (InvoiceModel != null && InvoiceModel.LoginService.CurrentCashier != null)
                    {
                        row.OpenElement(59, "p");
                        row.AddAttribute(60, "class", "register-row");
                        row.OpenElement(61, "span");
                        row.AddAttribute(62, "class", "cashier-left");
                        row.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCashierClick));
                        row.AddContent(64, InvoiceModel.LoginService.CurrentCashier.Name);
                        row.CloseElement();
                        row.CloseElement();
                    }
                }));
                left.AddAttribute(65, "Row3", (RenderFragment)(row =>
                {
                    // In the Login state, Row3 holds only the login form and returns early, so the
                    // item catalogue is not rendered.
                    if (InvoiceModel != null && RegisterStateViewModel.RegisterState == RegisterInvoiceState.Login)
                    {
                        row.OpenComponent<InvoiceLogin>(66);
                        row.AddComponentReferenceCapture(67, value => InvoiceLogin = (InvoiceLogin)value);
                        row.CloseComponent();
                        return;
                    }

                    // The item catalogue receives the document's price segment and legal person.
                    // Its reference is stored on the model so OnSelectPartner and
                    // OnPriceSegmentChanged can push partner and price segment changes into it.
                    row.OpenComponent<ItemsContainer<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>>(68);
                    row.AddComponentParameter(69, "OnNewInvoice", EventCallback.Factory.Create(this, OnDraftNewInvoiceClicked));
                    row.AddComponentParameter(70, "CurrentLayout", layoutService.GetLayoutType());
                    row.AddComponentParameter(71, "PriceSegmentId", InvoiceModel.Document.PriceSegmentId);
                    row.AddComponentParameter(72, "LegalPerson", InvoiceModel.Document.ToLegalPersonDto());
                    row.AddComponentParameter(73, "DisallowAdvance", false);
                    row.AddComponentParameter(74, "DisallowVoucher", false);
                    row.AddComponentReferenceCapture(75, value => InvoiceModel.ItemsContainer = (ItemsContainer<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>)value);
                    row.CloseComponent();
                }));
                left.CloseComponent();
            }));
            builder.AddAttribute(76, "RightContent", (RenderFragment)(right =>
            {
                right.OpenComponent<RegisterLayoutRight>(77);
                right.AddComponentParameter(78, "Class", "ready-to-edit-invoice");
                right.AddComponentParameter(79, "BannerColor", "#007CC5");
                // The header row grows from 95px to 135px and gets the document-row class when the
                // document field is enabled.
                right.AddComponentParameter(80, "Class3", "ready-to-edit-invoice-header " + (IsInvoiceDocumentFieldEnabled ? "invoice-document-row" : string.Empty));
                right.AddComponentParameter(81, "HeightRow3", IsInvoiceDocumentFieldEnabled ? "135px" : "95px");
                // The content and button rows switch to the issued-invoice classes only when a
                // finished document exists and its panel is shown. These are the same conditions
                // Row4 and Row5 use to choose their content.
                right.AddComponentParameter(82, "Class4", "ready-to-edit-invoice-content " + (InvoiceModel != null && InvoiceModel.ShowLastFinishedDocumentPanel && InvoiceModel.LastFinishedDocument != null ? "IssuedInvoiceHeights" : string.Empty));
                right.AddComponentParameter(83, "Class5", InvoiceModel != null && InvoiceModel.ShowLastFinishedDocumentPanel && InvoiceModel.LastFinishedDocument != null ? "IssuedInvoiceButtonHeights invoice-row5" : "invoice-row5");
                right.AddAttribute(84, "Row1", (RenderFragment)(row => row.AddMarkupContent(85, "\r\n                &nbsp;\r\n            ")));
                right.AddAttribute(86, "Row2", (RenderFragment)(row =>
                {
                    row.OpenComponent<RegisterInvoiceHeader>(87);
                    row.AddComponentParameter(88, "OnResizeClicked", EventCallback.Factory.Create<PresetViewMode>(this, OnResizeClicked));
                    row.AddComponentParameter(89, "OnNewInvoiceClicked", EventCallback.Factory.Create<bool>(this, OnNewInvoiceClicked));
                    row.AddComponentReferenceCapture(90, value => RegisterInvoiceHeaderRef = (RegisterInvoiceHeader)value);
                    row.CloseComponent();
                }));
                right.AddAttribute(91, "Row3", (RenderFragment)BuildCustomerDetailsRow);
                // Row4 has three layouts. The finished-invoice summary is shown when a finished
                // document is displayed. The Payment state shows only the items. Every other state
                // shows the items with the legal-person discount table pinned below.
                right.AddAttribute(116, "Row4", (RenderFragment)(row =>
                {
                    if (InvoiceModel != null && InvoiceModel.ShowLastFinishedDocumentPanel && InvoiceModel.LastFinishedDocument != null)
                    {
                        row.OpenComponent<InvoiceFinished>(117);
                        // A null FURS number becomes an empty string, and missing return or total
                        // amounts become 0.
                        row.AddComponentParameter(118, "InvoiceNumber", InvoiceModel.LastFinishedDocument.GetFURSNumber(InvoiceModel.Country) ?? "");
                        row.AddComponentParameter(119, "ReturnAmount", InvoiceModel.LastFinishedDocument.ReturnAmount.GetValueOrDefault());
                        row.AddComponentParameter(120, "TotalAmount", InvoiceModel.LastFinishedDocument.TotalPayment.GetValueOrDefault());
                        row.AddComponentParameter(121, "Currency", InvoiceModel.Currency);
                        row.CloseComponent();
                        return;
                    }

                    if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.Payment)
                    {
                        AddInvoiceItems(row, 122);
                        return;
                    }

                    row.OpenComponent<miteRen.Common.UI.Shared.Layout.TopBottomLayout.TopBottomLayout>(127);
                    row.AddComponentParameter(128, "BottomSticky", true);
                    row.AddComponentParameter(129, "BottomClass", "BottomDiscountClass");
                    row.AddComponentParameter(130, "TopClass", "ItemListClass");
                    row.AddAttribute(131, "TopContent", (RenderFragment)(top =>
                    {
                        // Inline item insert is offered only on non-mobile devices. A nested
                        // top/bottom layout keeps the search box sticky below the item grid.
                        if (ParameterLoader.EnableInlineItemInsert && !MobileHelper.IsMobile)
                        {
                            top.OpenComponent<miteRen.Common.UI.Shared.Layout.TopBottomLayout.TopBottomLayout>(132);
                            top.AddComponentParameter(133, "BottomSticky", true);
                            top.AddComponentParameter(134, "TopClass", "InlineItemList");
                            top.AddComponentParameter(135, "BottomClass", "InlineItemSearch");
                            top.AddAttribute(136, "TopContent", (RenderFragment)(inner => AddInvoiceItems(inner, 137)));
                            top.AddAttribute(142, "BottomContent", (RenderFragment)(inner =>
                            {
                                inner.OpenComponent<DocumentItemSearchBox>(143);
                                inner.CloseComponent();
                            }));
                            top.CloseComponent();
                            return;
                        }

                        AddInvoiceItems(top, 144);
                    }));
                    row.AddAttribute(149, "BottomContent", (RenderFragment)(bottom =>
                    {
                        bottom.OpenComponent<InvoiceLegalPersonDiscountTable>(150);
                        // Defaults to 2 discount decimals when the parameters are not loaded.
                        bottom.AddComponentParameter(151, "AmountOfDecimals", InvoiceModel.ParameterLoader?.CommonParameters?.NumberOfDiscountDecimals ?? 2);
                        // The return fee is enabled only when the parameter is on and the country
                        // is Croatia. When CommonParameters is null, the left side is false and
                        // the right side, which dereferences CommonParameters, is skipped by
                        // short-circuiting.
                        bottom.AddComponentParameter(152, "EnableReturnFee", (InvoiceModel.ParameterLoader?.CommonParameters?.EnableReturnFee ?? false) && InvoiceModel.ParameterLoader.CommonParameters.Country == Country.Croatia);
                        bottom.AddComponentReferenceCapture(153, value => InvoiceModel.InvoiceLegalPersonDiscountTable = (InvoiceLegalPersonDiscountTable)value);
                        bottom.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                right.AddAttribute(154, "Row5", (RenderFragment)(row =>
                {
                    // Until a finished document is shown, Row5 holds the issue button. After
                    // issuing, it holds the confirm, void and e-mail actions for that document.
                    if (InvoiceModel == null || !InvoiceModel.ShowLastFinishedDocumentPanel || InvoiceModel.LastFinishedDocument == null)
                    {
                        row.OpenElement(155, "div");
                        row.AddAttribute(156, "class", "issue-buttons");
                        row.OpenComponent<IssueInvoiceButton>(157);
                        row.AddComponentParameter(158, "Class", "btnIssue");
                        row.AddComponentParameter(159, "OnApplySmallAdjustment", EventCallback.Factory.Create(this, ApplySmallAdjustment));
                        row.AddComponentParameter(160, "OnExitTechnicalCorrection", EventCallback.Factory.Create(this, ExitTechnicalCorrection));
                        row.AddComponentParameter(161, "OnSelectAdvance", EventCallback.Factory.Create<AdvanceDto>(this, OnSelectAdvance));
                        row.AddComponentReferenceCapture(162, value => InvoiceModel.IssueInvoiceButton = (IssueInvoiceButton)value);
                        row.CloseComponent();
                        row.CloseElement();
                        return;
                    }

                    row.OpenComponent<ConfirmVoidInvoice>(163);
                    row.AddComponentParameter(164, "ButtonWidth", "80%");
                    // Disabled while OnVoidInvoiceClicked is running, so a second click cannot
                    // start another void flow.
                    row.AddComponentParameter(165, "VoidInvoiceEnabled", !VoidInvoiceNavigationInProgress);
                    row.AddComponentParameter(166, "OnOkInvoice", EventCallback.Factory.Create(this, OnOkInvoice));
                    row.AddComponentParameter(167, "OnVoidInvoice", EventCallback.Factory.Create(this, OnVoidInvoiceClicked));
                    row.AddComponentParameter(168, "OnEmailInvoice", EventCallback.Factory.Create(this, OnEmailInvoiceClicked));
                    row.CloseComponent();
                }));
                right.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(169, value => LayoutRef = (LeftRightLayoutSplitter)value);
            builder.CloseComponent();
            builder.AddMarkupContent(170, "\r\n\r\n");

            // Full-screen spinner shown while refiscalization runs, captioned with the model's
            // FiscalizingTitle.
            builder.OpenComponent<TelerikLoaderContainer>(171);
            builder.AddComponentParameter(172, "Class", "loaderContainer");
            builder.AddComponentParameter(173, "Visible", FiscalizationRunning);
            builder.AddComponentParameter(174, "OverlayThemeColor", "dark");
            builder.AddComponentParameter(175, "LoaderType", LoaderType.InfiniteSpinner);
            builder.AddComponentParameter(176, "Size", "lg");
            builder.AddComponentParameter(177, "Text", InvoiceModel.FiscalizingTitle);
            builder.CloseComponent();
            builder.AddMarkupContent(178, "\r\n");

            // A serial barcode reader with no visible UI. Each scanned code is passed to
            // EANScanned.
            builder.OpenComponent<SerialReaderContainer>(179);
            builder.AddComponentParameter(180, "View", false);
            builder.AddComponentParameter(181, "OnScanned", EventCallback.Factory.Create<string>(this, EANScanned));
            builder.CloseComponent();
            builder.AddMarkupContent(182, "\r\n\r\n\r\n");

            builder.AddMarkupContent(183, @"<style>
    .navigationTitle.redTitle {
        color: red;
    }

    .btn-sync.k-button {
        background-color: #d82c25 !important;
        border-radius: 50%;
        height: 34px;
        width: 34px;
    }

    .btn-sync.k-button:hover {
        background-color: #d82c25 !important;
    }

    .btn-sync>.k-icon {
        color: white;
    }

    .BottomInvoiceClass {
        border-top: 1px solid rgba(0, 0, 0, 0.08);
        padding-top: 5%;
    }

    .BottomDiscountClass {
        padding-top: calc(1vh / var(--zoom));
        padding-bottom: calc(1vh / var(--zoom));
    }

    .TopContainer {
        overflow-y: hidden;
    }

    .ready-to-edit-invoice .ItemListClass,
    .ready-to-edit-invoice .InlineItemList {
        min-height: 0;
        overflow: hidden;
    }
    
    .cashier-left {
        text-align: left;
        font: normal normal 500 20px/27px Open Sans;
        letter-spacing: 0px;
        color: #818181;
        opacity: 1;
        margin-left: 50px;
    }

    .mobile .cashier-left {
        margin-left: 55px;
    }

    .cashier-left:hover {
        background-color: #f5f5f5;
        cursor: pointer;
    }

    .register-row {
        margin-bottom: 0 !important;
    }

    .invoice-document-row {
        align-items: flex-start;
        padding-top: 12px;
    }

    .invoice-customer-details-container {
        display: flex;
        flex-direction: column;
        gap: 10px;
        width: 100%;
    }

    .invoice-document-container {
        width: 100%;
    }

    .invoice-legal-person-container {
        margin-top: 25px;
        width: 100%;
    }

    .invoice-legal-person-container.with-document-field {
        margin-top: 0;
    }

    .InlineItemSearch {
    }

    .IssuedInvoiceHeights {
    }

    .IssuedInvoiceButtonHeights {
        min-height: 250px;
        padding-bottom: 50px;
    }

    .mobile.landscape .ready-to-edit-invoice {
        overflow-x: hidden;
        overflow-y: auto;
    }

    .mobile.landscape .ready-to-edit-invoice .ready-to-edit-invoice-header {
        height: auto;
        align-items: stretch;
        padding-top: 12px;
        padding-bottom: 12px;
    }

    .mobile.landscape .ready-to-edit-invoice .invoice-legal-person-container {
        margin-top: 0;
    }

    .mobile.landscape .ready-to-edit-invoice .ready-to-edit-invoice-content {
        min-height: 180px;
    }

    .mobile.landscape .ready-to-edit-invoice .ItemListClass {
        flex: 1 1 auto;
        min-height: 96px;
        height: auto;
    }

    .mobile.landscape .ready-to-edit-invoice .BottomDiscountClass {
        flex: 0 0 auto;
    }

    .mobile.landscape .ready-to-edit-invoice .invoice-row5 {
        position: sticky;
        bottom: 0;
        z-index: 1001;
        background-color: white;
        height: auto;
        min-height: 0;
        padding-top: 12px;
        padding-bottom: 12px;
    }

    .mobile.landscape .ready-to-edit-invoice .PriceTable {
        width: 100%;
        margin-top: 0;
        margin-bottom: 12px;
    }

    .mobile.landscape .ready-to-edit-invoice .FinishInvoiceButtons {
        height: auto;
    }
</style>");
        }

        /// <summary>
        /// Fills Row3 with the optional document text field and the legal-person search. Nothing is
        /// rendered while a finished document is displayed or during compound edit. It uses
        /// sequences 92 to 115, which fall in the gap Row3 leaves between 91 and 116.
        /// </summary>
        private void BuildCustomerDetailsRow(RenderTreeBuilder row)
        {
            if (InvoiceModel != null && !InvoiceModel.ShowLastFinishedDocumentPanel && !RegisterStateViewModel.IsCompoundEdit)
            {
                row.OpenElement(92, "div");
                row.AddAttribute(93, "class", "invoice-customer-details-container");

                if (IsInvoiceDocumentFieldEnabled)
                {
                    row.OpenElement(94, "div");
                    row.AddAttribute(95, "class", "invoice-document-container");
                    row.OpenComponent<SLabelTextBox>(96);
                    row.AddComponentParameter(97, "Label", "Dokument");
                    row.AddComponentParameter(98, "Value", InvoiceModel.Document?.Document ?? string.Empty);
                    // Each reported change goes to the model through OnDocumentValueChanged.
                    row.AddComponentParameter(99, "ValueChanged", EventCallback.Factory.Create<string>(this, OnDocumentValueChanged));
                    row.AddComponentParameter(100, "DebounceDelay", 500);
                    // The document field is read-only during a technical correction.
                    row.AddComponentParameter(101, "ReadOnly", RegisterStateViewModel.IsTechnicalCorrection);
                    row.CloseComponent();
                    row.CloseElement();
                }

                row.OpenElement(102, "div");
                row.AddAttribute(103, "class", "invoice-legal-person-container " + (IsInvoiceDocumentFieldEnabled ? "with-document-field" : string.Empty));
                row.OpenComponent<LegalPersonSearch>(104);
                row.AddComponentParameter(105, "Width", "100%");
                // The search reports a tuple, which is split into the partner and the selection
                // type for OnSelectPartner.
                row.AddComponentParameter(106, "OnSelect", EventCallback.Factory.Create<(LegalPersonInfoDto, LegalPersonSelectionType)>(this, result => OnSelectPartner(result.Item1, result.Item2)));
                row.AddComponentParameter(107, "OnSelectAdvance", EventCallback.Factory.Create<AdvanceDto>(this, OnSelectAdvance));
                row.AddComponentParameter(108, "OnAdvancesFound", EventCallback.Factory.Create<List<AdvanceDto>>(this, OnAdvancesFound));
                // The search shows the document's current legal person. The same search is also
                // re-synchronized after the first render in OnAfterRenderAsync.
                row.AddComponentParameter(109, "SelectedValue", InvoiceModel.Document?.LegalPerson);
                row.AddComponentParameter(110, "IsSelectedValueNew", InvoiceModel.Document?.CustomerTempId == 1);
                row.AddComponentParameter(111, "ShowAddButton", true);
                // The clear flag passes through so the caller decides whether the model raises its
                // change trigger.
                row.AddComponentParameter(112, "OnClear", EventCallback.Factory.Create<bool>(this, onChangeTrigger => OnLegalPersonClear(onChangeTrigger)));
                // The document total, or 0 when there is no document, is given to the search as
                // DocumentValue.
                row.AddComponentParameter(113, "DocumentValue", InvoiceModel.Document?.TotalPayment ?? 0m);
                row.AddComponentParameter(114, "OnAdvancesDisplayed", EventCallback.Factory.Create(this, InvoiceModel.OnAdvancesDisplayed));
                row.AddComponentReferenceCapture(115, value => InvoiceModel.LegalPersonSearch = (LegalPersonSearch)value);
                row.CloseComponent();
                row.CloseElement();
                row.CloseElement();
            }
        }

        /// <summary>
        /// Adds the invoice line grid at sequence through sequence+4. For example, base 122 uses
        /// 122 to 126, and the next call site starts at 127. Column selection, reordering and
        /// resizing all follow AllowViewEditing. The captured reference replaces InvoiceItemsRef.
        /// </summary>
        private void AddInvoiceItems(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenComponent<InvoiceItems>(sequence);
            builder.AddComponentParameter(sequence + 1, "ColumnsSelectable", InvoiceModel.AllowViewEditing);
            builder.AddComponentParameter(sequence + 2, "Reorderable", InvoiceModel.AllowViewEditing);
            builder.AddComponentParameter(sequence + 3, "Resizable", InvoiceModel.AllowViewEditing);
            builder.AddComponentReferenceCapture(sequence + 4, value => InvoiceItemsRef = (InvoiceItems)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a medium info-coloured spinner at sequence through sequence+4. Bases 30 and 43 end
        /// at 34 and 47, just before the next buttons at 35 and 48.
        /// </summary>
        private static void AddLoader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenComponent<TelerikLoader>(sequence);
            builder.AddComponentParameter(sequence + 1, "Class", "loader-indicator");
            builder.AddComponentParameter(sequence + 2, "Type", LoaderType.InfiniteSpinner);
            builder.AddComponentParameter(sequence + 3, "Size", "md");
            builder.AddComponentParameter(sequence + 4, "ThemeColor", "info");
            builder.CloseComponent();
        }

        /// <summary>
        /// Reverses what OnInitializedAsync registered. Passing null to SetDotNetInstance detaches
        /// this instance from the JavaScript side, and the OnLastInvoiceOk handler is removed so
        /// the model no longer calls into a disposed component.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            await JS.InvokeAsync<Task>("SetDotNetInstance", null);

            if (InvoiceModel != null)
            {
                InvoiceModel.OnLastInvoiceOk -= Refresh;
            }
        }

        /// <summary>
        /// Starts three tasks in parallel (document initialization, layout settings, document
        /// number refresh) and awaits them together at the end. A background invoice refresh is
        /// started without being awaited, so the first render does not wait for it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Assigning through the property, not the field, also triggers the container-level
            // Refresh.
            IsInvoiceRefreshing = false;
            Task refreshDocumentTask = Task.CompletedTask;

            // During a technical correction the document is not re-initialized, so
            // refreshDocumentTask stays completed.
            if (!RegisterStateViewModel.IsTechnicalCorrection)
            {
                // ContinueWith without options runs the margin alert after document initialization
                // however it ended. Task.WhenAll below waits for the outer continuation task, not
                // for the inner task the async lambda returns.
                refreshDocumentTask = InvoiceModel.OnInitializeDocument(true)
                    .ContinueWith(async (task1) =>
                    {
                        await InvoiceModel.AlertMargin(InvoiceModel.Document);
                    });
            }

            Task loadSettingsTask = layoutService.LoadSettings();
            Task refreshDocumentNumberTask = InvoiceModel.HeaderViewModel.RefreshDocumentNumber();

            // Runs off the renderer's context. Every change to state that affects rendering is
            // marshalled back through InvokeAsync.
            _ = Task.Run(async () =>
            {
                try
                {
                    await InvokeAsync(() => IsInvoiceRefreshing = true);

                    // This call is not awaited, so the unsynchronized refresh overlaps the
                    // unfiscalized refresh.
                    InvoiceModel.RefreshUnsynchronizedInvoicesAsync();
                    await InvoiceModel.RefreshUnfiscalizedInvoicesAsync();

                    // Refiscalization runs once per InvoiceModel. Here the flag is checked and set
                    // on the renderer's context before the run starts. OnAfterRenderAsync checks the
                    // same flag and sets it right after starting its own run.
                    bool startRefiskalization = false;
                    await InvokeAsync(() =>
                    {
                        if (!InvoiceModel.IsInitialized)
                        {
                            InvoiceModel.IsInitialized = true;
                            startRefiskalization = true;
                        }
                    });

                    // The run happens outside InvokeAsync, so the long refiscalization does not
                    // hold the renderer's context.
                    if (startRefiskalization)
                    {
                        await RunRefiskalization();
                    }
                }
                finally
                {
                    // The finally block removes the spinner even if a refresh or refiscalization
                    // throws. Because the task is discarded, its exceptions reach no caller.
                    await InvokeAsync(() =>
                    {
                        IsInvoiceRefreshing = false;
                        StateHasChanged();
                    });
                }
            });

            // Subscribes the EventHandler overload of Refresh; DisposeAsync removes it.
            InvoiceModel.OnLastInvoiceOk += Refresh;

            // Hands a DotNetObjectReference to the page's SetDotNetInstance function so scripts
            // can call back into this component. The call is not awaited.
            JS.InvokeAsync<Task>("SetDotNetInstance", DotNetObjectReference.Create(this));

            await Task.WhenAll(refreshDocumentTask, loadSettingsTask, refreshDocumentNumberTask);
        }

        /// <summary>
        /// Work done only on the first render, when the child references captured during rendering
        /// are available.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                // From here on, ClearLastPrintedInvoice actually clears the finished-document
                // panel.
                Rendered = true;
                if (InvoiceModel != null)
                {
                    // Covers the case where the background task in OnInitializedAsync has not yet
                    // claimed the run. Whichever path sees IsInitialized false first starts
                    // refiscalization.
                    if (!InvoiceModel.IsInitialized)
                    {
                        _ = RunRefiskalization();
                        InvoiceModel.IsInitialized = true;
                    }

                    // Copies the header reference to the model now, because it was still null
                    // during initialization.
                    InvoiceModel.RegisterHeader = RegisterInvoiceHeaderRef;

                    // Pushes the document's legal person into the search and stores the value
                    // SetPartner returns back on the document. A legal person that is not a
                    // LegalPersonInfoDto is first rebuilt from the document's ToLegalPersonDto
                    // through AutoMapper.
                    if (InvoiceModel.LegalPersonSearch != null)
                        if (InvoiceModel.Document.LegalPerson is LegalPersonInfoDto lp)
                            InvoiceModel.Document.LegalPerson = await InvoiceModel.LegalPersonSearch.SetPartner(lp);
                        else
                            InvoiceModel.Document.LegalPerson = await InvoiceModel.LegalPersonSearch.SetPartner(Mapper.Map<LegalPersonInfoDto>(InvoiceModel.Document.ToLegalPersonDto()));
                }
            }
        }

        /// <summary>
        /// Blazor always performs the first render. After that a render goes through only once per
        /// ShouldRerender = true. For example, Refresh sets the flag, the next render resets it,
        /// and a second StateHasChanged with no new flag renders nothing.
        /// </summary>
        protected override bool ShouldRender()
        {
            if (ShouldRerender)
            {
                ShouldRerender = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stores the new left width in percent and persists the layout settings, unlike the
        /// LeftWidthChanged binding, which only updates memory.
        /// </summary>
        protected Task OnLayoutSplitterResized(LeftRightSplitterResizeEventArgs args)
        {
            layoutService.ReadyToEditLeftSideWidth = args.LeftSizeInPercent;

            return layoutService.SaveSettings();
        }

        protected Task OnResized(bool isExpanded)
        {
            // Completes immediately when the header has not been captured yet.
            return RegisterInvoiceHeaderRef?.SetResizeButtonState(isExpanded) ?? Task.CompletedTask;
        }

        /// <summary>
        /// Re-renders the item grid and replays the items toolbar selection after a resize. Both
        /// viewMode branches pick the button the same way: table list when LastItemsStateItemGrid
        /// is true, otherwise tile list.
        /// </summary>
        protected async Task OnResizeClicked(PresetViewMode viewMode)
        {
            // The grid is re-rendered only when a stored left width exists and the grid has been
            // captured.
            if (layoutService.ReadyToEditLeftSideWidth != null && InvoiceItemsRef != null)
                await InvoiceItemsRef.Rerender();

            if (viewMode == default)
                if (layoutService.LastItemsStateItemGrid)
                    await (InvoiceModel.ItemsToolbarPanel?.OnButtonSelectionChanged.InvokeAsync(LayoutButtonType.btnTableList) ?? Task.CompletedTask);
                else
                    await (InvoiceModel.ItemsToolbarPanel?.OnButtonSelectionChanged.InvokeAsync(LayoutButtonType.btnTileList) ?? Task.CompletedTask);
            else
                if (layoutService.LastItemsStateItemGrid)
                await (InvoiceModel.ItemsToolbarPanel?.OnButtonSelectionChanged.InvokeAsync(LayoutButtonType.btnTableList) ?? Task.CompletedTask);
            else
                await (InvoiceModel.ItemsToolbarPanel?.OnButtonSelectionChanged.InvokeAsync(LayoutButtonType.btnTileList) ?? Task.CompletedTask);
        }

        /// <summary>
        /// Starts a new invoice. If the current document has no draft name and the model requires
        /// one, it prompts for a name first. The partner search is cleared only when the new
        /// document initialized successfully, so a failed initialization keeps the selected
        /// customer visible.
        /// </summary>
        protected async Task OnNewInvoiceClicked()
        {
            var draftName = InvoiceModel.Document.DraftName;

            if (string.IsNullOrEmpty(draftName) && InvoiceModel.AskDraftName)
                draftName = await PosDialogs.GetDraftNameDialog();

            if(InvoiceModel != null)
            {
                bool isInitializedNewDocumentSuccess = await InvoiceModel.InitializeNewDocument(draftName: draftName);

                if (InvoiceModel.LegalPersonSearch != null && isInitializedNewDocumentSuccess)
                {
                    await InvoiceModel.LegalPersonSearch.Clear(true, true);
                }
            }

            // Requests a render; this produces output only if ShouldRerender has been set.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Triggered by the catalogue's new-invoice action. It only clears the partner search and
        /// completes immediately when the model or search is missing.
        /// </summary>
        private Task OnDraftNewInvoiceClicked()
        {
            return InvoiceModel?.LegalPersonSearch?.Clear(true, true) ?? Task.CompletedTask;
        }

        private async Task OnDocumentValueChanged(string value)
        {
            // Completes immediately when there is no model.
            await (InvoiceModel?.UpdateInvoiceDocument(value) ?? Task.CompletedTask);
        }

        /// <summary>
        /// Applies a customer choice in a fixed order. First the model updates the invoice's legal
        /// person, then the visible grid recalculates prices for that partner. The catalogue is
        /// informed next, the discount table refreshes, and finally the catalogue receives the
        /// partner mapped to a LegalPersonDto.
        /// </summary>
        protected async Task OnSelectPartner(LegalPersonInfoDto selectedPartner, LegalPersonSelectionType legalPersonSelectionType)
        {
            if (InvoiceModel != null)
            {
                await InvoiceModel.UpdateInvoiceLegalPerson(selectedPartner, legalPersonSelectionType, true);
            }

            // The grid is recalculated only while the catalogue exists, because both updates
            // depend on the same editing layout.
            if (InvoiceModel.ItemsContainer != null)
            {
                if (InvoiceItemsRef != null)
                {
                    await InvoiceItemsRef.RecalculateData(selectedPartner);
                }

                InvoiceModel.ItemsContainer.OnLegalPersonChanged(selectedPartner);
            }

            InvoiceModel.InvoiceLegalPersonDiscountTable?.Refresh();

            if (InvoiceModel.ItemsContainer != null)
                InvoiceModel.ItemsContainer.UpdateLegalPerson(Mapper.Map<LegalPersonDto>(selectedPartner));
        }

        protected async Task OnSelectAdvance(AdvanceDto selectedAdvance)
        {
            // Adds the chosen advance as an invoice item; this is a no-op without a model.
            await (InvoiceModel?.AddAdvanceItem(selectedAdvance) ?? Task.CompletedTask);
        }

        private void OnAdvancesFound(List<AdvanceDto> advances)
        {
            // Stores the advances found by the search on the current legal person. They are
            // dropped when no legal person is set.
            if (InvoiceModel.Document.LegalPerson != null)
                InvoiceModel.Document.LegalPerson.Advances = advances;
        }

        /// <summary>
        /// Clearing the search sets the invoice's legal person to none with the Normal selection
        /// type. Any exception is swallowed, so the OnClear callback always completes.
        /// </summary>
        private async Task OnLegalPersonClear(bool onChangeTrigger = true)
        {
            try
            {
                await InvoiceModel.UpdateInvoiceLegalPerson(null, LegalPersonSelectionType.Normal, onChangeTrigger);
                // This only sets the render flag on the container's state. Output appears at the
                // next StateHasChanged on that state.
                if (InvoiceModel.RegisterNavigationContainer is { } registerNavigation)
                    registerNavigation.RegisterNavigationReadyToEditState.ShouldRerender = true;
            }
            catch {};
        }

        /// <summary>
        /// Voids the last finished invoice by opening a new document that refers to it. The void
        /// button is disabled first, then re-enabled in finally whether the flow succeeds or
        /// throws.
        /// </summary>
        protected async Task OnVoidInvoiceClicked()
        {
            if (VoidInvoiceNavigationInProgress)
                return;

            VoidInvoiceNavigationInProgress = true;
            await InvokeAsync(StateHasChanged);

            if (InvoiceModel != null)
            {
                try
                {
                    // New-document initialization starts now and is awaited only after the old
                    // invoice has been queued and the printed invoice cleared, so these steps
                    // overlap.
                    Task initializeTask = InvoiceModel.InitializeNewDocument();

                    InvoiceModel.SetInvoiceToQuery(InvoiceModel.LastFinishedDocument);
                    await InvoiceModel.ClearLastPrintedInvoice();

                    await initializeTask;

                    // Moves to the New state and passes SelectAllInvoiceItems = true to it.
                    await InvoiceModel.GoToState(RegisterInvoiceState.New, parameters: new Dictionary<string, object>
                    {
                        ["SelectAllInvoiceItems"] = true
                    });
                }
                finally
                {
                    VoidInvoiceNavigationInProgress = false;
                    await InvokeAsync(StateHasChanged);
                }
            }
            else
            {
                VoidInvoiceNavigationInProgress = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Opens the e-mail dialog. The finished invoice and its country are passed only when one
        /// exists. Sending is attempted only when the dialog is confirmed and returns data, which
        /// is cast to EmailModel.
        /// </summary>
        protected async Task OnEmailInvoiceClicked()
        {
            SDialogResult dialogResult = await DialogService.Show<EmailDialogContent>(Loc.GetEmailSendEmail(), param =>
            {
                if (InvoiceModel.LastFinishedDocument != null)
                {
                    param.Add("Invoice", InvoiceModel.LastFinishedDocument);
                    param.Add("Country", InvoiceModel.Country);
                }
            }, opt =>
            {
               opt.AddConfirmCancelButton();
               opt.MinWidth = "750px";
               opt.MaxWidth = "750px";
               opt.MinHeight = "500px";
            }).Result;

            if (dialogResult != null && dialogResult.HasConfirmed && dialogResult.Data != null)
            {
                EmailModel emailModel = (EmailModel)dialogResult.Data;

                // Given to EmailService to ask the user whether to continue authentication. The
                // message box runs on the renderer's context, and a null or declined answer yields
                // false.
                Func<Task<bool>> onAuthenticationRequired = async () =>
                {
                    bool? success = false;
                    await InvokeAsync(async () =>
                     {
                         success = await DialogService.ShowMessageBox(
                             title: Loc.GetEmailAuthentication(),
                             message: Loc.GetEmailAfterOAuth(),
                             yesText: CommonLoc.GetButtonsbtnContinue(),
                             cancelText: CommonLoc.GetButtonsbtnCancel());
                     });

                    return success.GetValueOrDefault();
                };

                // Success shows a toast. A failure is logged under "Email" and shows an error
                // toast. Both toasts are marshalled with InvokeAsync because the callbacks can
                // arrive off the renderer's context.
                await EmailService.SendEmail(emailModel, onAuthenticationRequired, SendingSuccessful: async () =>
                {
                    await InvokeAsync(() =>
                    {
                        ToastService.Success(Loc.GetEmailSent());
                    });
                }, SendingFailed: async (string message) =>
                {
                    Logger.AddToLog("Email", message, LogType.Error);

                    await InvokeAsync(() =>
                    {
                        ToastService.Error(Loc.GetEmailErrorSending());
                    });
                });
            }

        }

        /// <summary>
        /// Adds a scanned item to the invoice. Empty scans are ignored. Only the first EAN match is
        /// used: its ItemCode is looked up by Id in the cached item list, and nothing happens when
        /// the cache has no such item.
        /// </summary>
        public async Task EANScanned(string EAN)
        {
            if (!string.IsNullOrEmpty(EAN))
            {
                var itemEANDtos = await InvoiceModel.GetItemsByEAN(EAN);

                if (itemEANDtos != null && itemEANDtos.Any())
                {
                    ItemDto itemSelected = InvoiceModel.CodeTableCacheService.Items.Where(w => w.Id == itemEANDtos.First().ItemCode).FirstOrDefault();

                    if (itemSelected != null)
                        await InvoiceModel.AddSelectedItemRequest(itemSelected);
                }
            }
        }

        /// <summary>
        /// Handles the fiscalization warning button. Confirm runs refiscalization. Cancel queues
        /// the unfiscalized invoices and moves to the New state. Any other dialog result only flags
        /// a re-render.
        /// </summary>
        public async Task RefiscalizeInvoices()
        {
            Logger.AddToLog("Refiscalization", "Refiscalization started from UI", LogType.Info);
            var choice = await InvoiceModel.PosDialogService.GetRefiscalizationPromptDialog(InvoiceModel.UnfiscalizedInvoices);

            // The render flag is set before branching, so the next StateHasChanged reflects the
            // closed prompt whichever choice was made.
            if (InvoiceModel.RegisterNavigationContainer is { } registerNavigation)
                registerNavigation.RegisterNavigationReadyToEditState.ShouldRerender = true;

            if (choice == SDialogButtonId.Confirm)
            {
                Logger.AddToLog("Refiscalization", "Refiscalization confirmed", LogType.Info);
                await RunRefiskalization();
            }
            else if (choice == SDialogButtonId.Cancel)
            {
                Logger.AddToLog("Refiscalization", "Refiscalization was not confirmed", LogType.Info);
                InvoiceModel.SetUnfiscalizedInvoiceToQuery();
                await InvoiceModel.GoToState(RegisterInvoiceState.New);
            }
        }

        /// <summary>
        /// Refiscalizes only when the model reports at least one unfiscalized invoice; a count of 0
        /// does nothing. The overlay shows while InvoiceModel.RefiscalizeInvoices runs. Any
        /// exception hides the overlay again and is swallowed.
        /// </summary>
        public async Task RunRefiskalization()
        {
            try
            {

                var unfiscalizedCount = await InvoiceModel.GetUnfiscalizedInvoiceCount();
                if (unfiscalizedCount > 0)
                {
                    Logger.AddToLog("Refiscalization", $"Found unfiscalized invoices: {unfiscalizedCount}", LogType.Info);
                    FiscalizationRunning = true;
                    RefiscalizationResult result = await InvoiceModel.RefiscalizeInvoices();

                    // Synchronization starts only if at least one invoice was refiscalized. A null
                    // result or a SuccessfullCount of 0 skips it.
                    if(result != null)
                        if (result.SuccessfullCount > 0)
                            InvoiceModel.SyncInvoices();

                    FiscalizationRunning = false;

                    // The render flag is set on the container's state, and the render request is
                    // not awaited.
                    if (InvoiceModel.RegisterNavigationContainer is { } registerNavigation)
                        if (registerNavigation.RegisterNavigationReadyToEditState is { } state) 
                            state.ShouldRerender = true;

                    _ = InvokeAsync(StateHasChanged);
                }
            }
            catch { FiscalizationRunning = false; }
        }

        /// <summary>
        /// Handles the sync button by prompting with the unsynchronized invoices and the last
        /// error, or an empty string when there is none. Confirm starts synchronization. Cancel
        /// queues the unsynchronized invoices and moves to the New state.
        /// </summary>
        private async Task SynchronizeInvoices()
        {
            var choice = await InvoiceModel.PosDialogService.GetResynchronizePromptDialog(DocumentType.Invoice, InvoiceModel.UnsynchronizedInvoices, InvoiceModel.UnsyncError ?? string.Empty);

            if (InvoiceModel.RegisterNavigationContainer is { } registerNavigation)
                if (registerNavigation.RegisterNavigationReadyToEditState is { } state)
                    state.ShouldRerender = true;

            if (choice == SDialogButtonId.Confirm)
            {
                InvoiceModel.SyncInvoices();
            }
            else if (choice == SDialogButtonId.Cancel)
            {
                InvoiceModel.SetUnsynchronizedInvoiceToQuery();
                await InvoiceModel.GoToState(RegisterInvoiceState.New);
            }
        }

        /// <summary>
        /// Refreshes the discount table before recalculating every invoice item.
        /// </summary>
        private async Task OnDiscountChanged(decimal Discount)
        {
            await (InvoiceModel.InvoiceLegalPersonDiscountTable?.Refresh() ?? Task.CompletedTask);

            InvoiceModel.RecalculateAllInvoiceItems();
        }

        /// <summary>
        /// A null price segment clears the segment id, as an empty string, in both the document and
        /// the catalogue. The items are then recalculated and a render is requested.
        /// </summary>
        private Task OnPriceSegmentChanged(PriceListDto PriceSegment)
        {
            InvoiceModel.Document.PriceSegmentId = PriceSegment?.Id ?? string.Empty;
            InvoiceModel.ItemsContainer?.UpdatePriceSegmentId(PriceSegment?.Id ?? string.Empty);

            InvoiceModel?.RecalculateAllInvoiceItems();

            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Handler for the model's OnLastInvoiceOk event. It does not set ShouldRerender, so the
        /// render request produces output only if the flag was already set.
        /// </summary>
        private void Refresh(object sender, EventArgs e)
        {
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The usual way for other code to force a render: set the one-shot flag, then schedule
        /// StateHasChanged on the renderer's context.
        /// </summary>
        public Task Refresh()
        {
            ShouldRerender = true;
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Applies the small adjustment to the current document, then re-renders the grid if one is
        /// captured, so the adjusted amounts appear.
        /// </summary>
        private async Task ApplySmallAdjustment()
        {
            await InvoiceModel.ApplySmallAdjustment(InvoiceModel.Document);
            await (InvoiceItemsRef?.Rerender() ?? Task.CompletedTask);
        }

        /// <summary>
        /// Leaves technical correction by re-initializing from an empty draft name with fixed
        /// flags.
        /// </summary>
        private Task ExitTechnicalCorrection()
        {
            return InvoiceModel.InitializeFromDraftDocument(string.Empty, false, true, false, false);
        }

        /// <summary>
        /// Clicking the cashier name acts like selecting the menu item with Id "miLogout". It does
        /// nothing without menu items, during payments, or when that item is missing.
        /// </summary>
        private async Task OnCashierClick()
        {
            if (InvoiceModel?.RegisterNavigationContainer?.MenuItems != null && !RegisterStateViewModel.IsPayments)
            {
                var menuItem = InvoiceModel.RegisterNavigationContainer.MenuItems.FirstOrDefault(f => f.Id.Equals("miLogout"));
                if (menuItem is not null)
                {
                    EventArgsWithCancel<RegisterMenuItem> eventArgs = new(menuItem);
                    await InvoiceModel.RegisterNavigationContainer.OnMenuItemCallback.InvokeAsync(eventArgs);
                }
            }
        }

        /// <summary>
        /// Confirms the finished invoice and returns to editing, all on the renderer's context. The
        /// steps run in order: notify the customer display, flag a render, hide the finished panel,
        /// go back to ReadyToEdit, re-enable the menu items, then refresh the header.
        /// </summary>
        public Task OnOkInvoice()
        {
            return InvokeAsync(async () =>
            {
                if (InvoiceModel == null)
                    return;

                InvoiceModel.CustomerDisplayNewInvoiceRequested?.Invoke();

                if (InvoiceModel.RegisterNavigationContainer is { } registerNavigation)
                    registerNavigation.RegisterNavigationReadyToEditState.ShouldRerender = true;

                await ClearLastPrintedInvoice();

                await InvoiceModel.GoToState(RegisterInvoiceState.ReadyToEdit, true);

                InvoiceModel.HeaderViewModel.SetMenuItemsEnabled();

                await (InvoiceModel.RegisterHeader?.Refresh() ?? Task.CompletedTask);
            });
        }

        /// <summary>
        /// Hides the finished-document panel and clears LastFinishedDocument, so Row4 and Row5
        /// switch back to the editing layout on the next render. The optional callback runs inside
        /// the same InvokeAsync. Before the first render the call does nothing, including not
        /// invoking the callback.
        /// </summary>
        public async Task ClearLastPrintedInvoice(Action OnLastInvoiceOk = null)
        {
            if (Rendered)
            {
                await InvokeAsync(() =>
                {
                    InvoiceModel.ShowLastFinishedDocumentPanel = false;
                    InvoiceModel.LastFinishedDocument = null;
                    OnLastInvoiceOk?.Invoke();
                });
            }
        }
    }
}
