using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Localization.Services;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.CodeTableSearch;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote
{
    /// <summary>
    /// Child controls are built in code, so their references are set by
    /// AddComponentReferenceCapture during rendering. They are null until the first render
    /// finishes, and also whenever the current layout does not contain that control.
    /// </summary>
    public class DeliveryNoteHead : ComponentBase
    {
        [Inject] private IPosAppContext AppContext { get; set; } = default!;
        /// <summary>
        /// Shows the Article 76a error prompt and the head-discount prompt. The other prompts in
        /// this class go through the view model's own DialogService instead.
        /// </summary>
        [Inject] private ISDialogService DialogService { get; set; } = default!;
        /// <summary>
        /// Opens the code-table pick dialogs for the warehouse, the consignment warehouse and the
        /// payment method.
        /// </summary>
        [Inject] private IPosDialogService PosDialogService { get; set; } = default!;
        [Inject] private IMediator Mediator { get; set; } = default!;
        [Inject] private EnumLocalizer EnumLoc { get; set; } = default!;
        /// <summary>
        /// Supplies only the error and warning titles used in the message boxes.
        /// </summary>
        [Inject] private CommonLocalizer CommonLoc { get; set; } = default!;
        [Inject] private ClientLocalizer Loc { get; set; } = default!;

        /// <summary>
        /// An ancestor must supply this view model; every render and handler dereferences it and
        /// its Document without a null check. The Document object is changed in place, so other
        /// components holding the same view model see each edit at once.
        /// </summary>
        [CascadingParameter] public RegisterDeliveryNoteViewModel DeliveryNoteViewModel { get; set; } = default!;
        /// <summary>
        /// Disables every input and suppresses every save in OnDocumentChanged. It also stops the
        /// default warehouse from being filled in, both after the first render and in Refresh.
        /// </summary>
        [Parameter] public bool ReadOnly { get; set; }
        /// <summary>
        /// Raised only from LegalPersonIdChanged, carrying the Id exactly as received, which may be
        /// null.
        /// </summary>
        [Parameter] public EventCallback<string> OnLegalPersonIdChanged { get; set; }
        /// <summary>
        /// Kept in step with the document's legal person at initialization, in Refresh, in
        /// OnLegalPersonChanged and in LegalPersonIdChanged.
        /// </summary>
        private string SelectedLegalPersonId { get; set; } = string.Empty;
        private SLabelCodeTableSearch<Core.Domain.Client.Entities.LegalPerson, LegalPersonDto>? LegalPersonSearch { get; set; }
        /// <summary>
        /// Captured only in the layout that has the consignment section. In the plain layout it
        /// stays null, and the search-click handler then falls back to a completed task.
        /// </summary>
        private SLabelAutoComplete<WarehouseDto>? ConsignmentWarehouseAutoComplete { get; set; }
        /// <summary>
        /// Captured in both layouts, since each renders a main warehouse autocomplete. Both the
        /// first render and Refresh set it from the document's Warehouse object or, failing that,
        /// from WarehouseId.
        /// </summary>
        private SLabelAutoComplete<WarehouseDto>? WarehouseAutoComplete { get; set; }
        /// <summary>
        /// Captured only in the plain layout. Refresh skips setting it when it is null.
        /// </summary>
        private SLabelAutoComplete<PaymentMethodTypeDto>? PaymentMethodTypeAutoComplete { get; set; }
        /// <summary>
        /// Filled once during initialization, with a blank entry first and then the cached types.
        /// Because it is this component's own list, the blank entry never enters the shared cache.
        /// </summary>
        private List<PaymentMethodTypeDto> PaymentMethodTypes { get; set; } = [];
        /// <summary>
        /// The three labels are computed once in SetDiscountLabels during initialization, so later
        /// changes to the parameters do not relabel the inputs.
        /// </summary>
        private string Discount1Text { get; set; } = string.Empty;
        private string Discount2Text { get; set; } = string.Empty;
        private string Discount3Text { get; set; } = string.Empty;
        private SLabelDropdownList<Model.DeliveryNote.TransactionTypeModel, TransactionType>? TransactionTypeDropDownList { get; set; }
        /// <summary>
        /// Captured only when the payer layout renders. RefreshPayerSearch returns early while it
        /// is null.
        /// </summary>
        private LegalPersonSearch? PayerSearch { get; set; }
        /// <summary>
        /// The payer shown in the payer control and passed back to it as SelectedValue. It is set
        /// by a pick, cleared by OnPayerClear, or resolved from Document.PayerId in
        /// RefreshPayerSearch.
        /// </summary>
        private LegalPersonSearchDto? SelectedPayer { get; set; }
        /// <summary>
        /// The Code of the warehouse that GetWarehouseQuery returns for the current device. It is
        /// null when the query returns nothing, and callers then write an empty string to
        /// WarehouseId.
        /// </summary>
        private string? DefaultWarehouseCode { get; set; }
        /// <summary>
        /// The fixed element Id given to the payer search control.
        /// </summary>
        private const string PayerSearchId = "delivery-note-payer-search";

        /// <summary>
        /// DeliveryNoteHeadMode 0, or no parameters, gives the simple layout; any other value gives
        /// the layout with payer, price segment, discounts and consignment. Sequence numbers are
        /// unique across both branches so the diff can tell them apart.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The upper limit for every head discount input is 100.
            int maxDiscount = 100;
            // The mode is read again on every render, so a parameter change between renders
            // switches layouts. References captured by the other branch keep their last value,
            // because nothing here resets them.
            if ((DeliveryNoteViewModel.ParameterLoader.CommonParameters?.DeliveryNoteHeadMode ?? 0) == 0)
            {
                // The left and right divs become display: contents through the style block below.
                // Their children therefore sit directly in column 1 or column 2 of the container's
                // two-column grid.
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "delivery-note-head-container");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "delivery-note-head-left");

                // Changing this date also moves the payment due date, through
                // OnDeliveryNoteDateChanged.
                builder.OpenComponent<SLabelDatePicker<DateTime>>(4);
                builder.AddComponentParameter(5, "Value", DeliveryNoteViewModel.Document.DeliveryNoteDate);
                builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, OnDeliveryNoteDateChanged));
                builder.AddComponentParameter(7, "Label", Loc.GetDeliveryNotesDeliveryNoteDate());
                builder.AddComponentParameter(8, "ReadOnly", ReadOnly);
                builder.CloseComponent();
                // Whitespace text nodes between the controls; each has its own sequence number
                // like any other frame.
                builder.AddMarkupContent(9, "\r\n            ");

                // Options come from TransactionTypeList, bound by Id and shown by Name. A pick
                // goes through OnTransactionTypeChanged, which may swap it for another type after
                // a prompt, so the value shown on the next render is whatever the document holds.
                builder.OpenComponent<SLabelDropdownList<Model.DeliveryNote.TransactionTypeModel, TransactionType>>(10);
                builder.AddComponentParameter(11, "Data", DeliveryNoteViewModel.TransactionTypeList);
                builder.AddComponentParameter(12, "ValueField", "Id");
                builder.AddComponentParameter(13, "TextField", "Name");
                builder.AddComponentParameter(14, "Value", DeliveryNoteViewModel.Document.TransactionType);
                builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<TransactionType>(this, OnTransactionTypeChanged));
                builder.AddComponentParameter(16, "Label", Loc.GetDeliveryNotesDeliveryNoteTransactionType());
                builder.AddComponentParameter(17, "ReadOnly", ReadOnly);
                builder.AddComponentReferenceCapture(18, value => TransactionTypeDropDownList = (SLabelDropdownList<Model.DeliveryNote.TransactionTypeModel, TransactionType>)value);
                builder.CloseComponent();
                builder.AddMarkupContent(19, "\r\n            ");

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "delivery-note-payment-dates");
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "payment-date-left");
                // Payment days accepts 0 up to int.MaxValue, and both Enabled and ReadOnly follow
                // the ReadOnly parameter.
                builder.OpenComponent<SLabelNumericTextBox<int>>(24);
                builder.AddComponentParameter(25, "Label", Loc.GetDeliveryNotesDeliveryNotePaymentInDays());
                builder.AddComponentParameter(26, "Value", DeliveryNoteViewModel.Document.PaymentInDays);
                builder.AddComponentParameter(27, "Enabled", !ReadOnly);
                builder.AddComponentParameter(28, "Min", 0);
                builder.AddComponentParameter(29, "Max", int.MaxValue);
                builder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<int>(this, OnPaymentInDaysChanged));
                builder.AddComponentParameter(31, "ReadOnly", ReadOnly);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(32, "\r\n                ");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "payment-date-right");
                // In this layout the due date can be edited directly unless ReadOnly is set. An
                // edit changes only PaymentDate and leaves PaymentInDays as it was.
                builder.OpenComponent<SLabelDateInput<DateTime>>(35);
                builder.AddComponentParameter(36, "Label", Loc.GetDeliveryNotesDeliveryNotePaymentDue());
                builder.AddComponentParameter(37, "Value", DeliveryNoteViewModel.Document.PaymentDate);
                builder.AddComponentParameter(38, "ReadOnly", ReadOnly);
                builder.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, OnPaymentDateChanged));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(40, "\r\n            ");

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "delivery-note-warehouse-container");
                // Options are the cached warehouses. They are matched by Code, which is also what
                // SetById later uses, and shown by CodeName.
                builder.OpenComponent<SLabelAutoComplete<WarehouseDto>>(43);
                builder.AddComponentParameter(44, "ValueField", "CodeName");
                builder.AddComponentParameter(45, "IdField", "Code");
                builder.AddComponentParameter(46, "SelectedValue", DeliveryNoteViewModel.Document.Warehouse);
                builder.AddComponentParameter(47, "SelectedValueChanged", EventCallback.Factory.Create<WarehouseDto>(this, SelectedWarehouseChanged));
                builder.AddComponentParameter(48, "Label", Loc.GetDeliveryNotesDeliveryNoteWarehouse());
                builder.AddComponentParameter(49, "DisplayText", new Func<WarehouseDto, string>(WarehouseDisplayText));
                builder.AddComponentParameter(50, "DisplayField", "CodeName");
                builder.AddComponentParameter(51, "Filterable", true);
                builder.AddComponentParameter(52, "Data", (IEnumerable<WarehouseDto>)DeliveryNoteViewModel.CodeTableCacheService.Warehouses);
                // The search button opens the code-table dialog. A pick there updates the document
                // and the control without sending a save.
                builder.AddComponentParameter(53, "OnSearchClicked", EventCallback.Factory.Create(this, OnWarehouseSearchClicked));
                builder.AddComponentParameter(54, "ReadOnly", ReadOnly);
                builder.AddComponentReferenceCapture(55, value => WarehouseAutoComplete = (SLabelAutoComplete<WarehouseDto>)value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(56, "\r\n\r\n            ");

                // Data is this component's list, so the blank first entry appears as a choice
                // ahead of the cached payment method types.
                builder.OpenComponent<SLabelAutoComplete<PaymentMethodTypeDto>>(57);
                builder.AddComponentParameter(58, "ValueField", "IdName");
                builder.AddComponentParameter(59, "IdField", "Id");
                builder.AddComponentParameter(60, "SelectedValue", DeliveryNoteViewModel.Document.PaymentMethodTypeObj);
                builder.AddComponentParameter(61, "SelectedValueChanged", EventCallback.Factory.Create<PaymentMethodTypeDto>(this, SelectedPaymentMethodTypeChanged));
                builder.AddComponentParameter(62, "Label", Loc.GetDeliveryNotesDeliveryNotePaymentMethodType());
                builder.AddComponentParameter(63, "DisplayText", new Func<PaymentMethodTypeDto, string>(PaymentMethodTypeDisplayText));
                builder.AddComponentParameter(64, "DisplayField", "IdName");
                builder.AddComponentParameter(65, "Data", (IEnumerable<PaymentMethodTypeDto>)PaymentMethodTypes);
                builder.AddComponentParameter(66, "OnSearchClicked", EventCallback.Factory.Create(this, OnPaymentMethodTypeSearchClicked));
                builder.AddComponentParameter(67, "Filterable", true);
                builder.AddComponentParameter(68, "ReadOnly", ReadOnly);
                builder.AddComponentReferenceCapture(69, value => PaymentMethodTypeAutoComplete = (SLabelAutoComplete<PaymentMethodTypeDto>)value);
                builder.CloseComponent();
                // Closes the left column opened at sequence 2; the payment method box is its last
                // control.
                builder.CloseElement();
                builder.AddMarkupContent(70, "\r\n        ");

                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "delivery-note-head-right");
                // The four recipient boxes form the right column. OnLegalPersonChanged overwrites
                // all of them at once.
                builder.OpenComponent<SLabelTextBox>(73);
                builder.AddComponentParameter(74, "Label", Loc.GetDeliveryNotesDeliveryNoteShopName());
                builder.AddComponentParameter(75, "Value", DeliveryNoteViewModel.Document.RecipientName);
                builder.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<string>(this, OnRecipientNameChanged));
                builder.AddComponentParameter(77, "ReadOnly", ReadOnly);
                builder.CloseComponent();
                builder.AddMarkupContent(78, "\r\n            ");
                builder.OpenComponent<SLabelTextBox>(79);
                builder.AddComponentParameter(80, "Label", Loc.GetDeliveryNotesDeliveryNoteShopName2());
                builder.AddComponentParameter(81, "Value", DeliveryNoteViewModel.Document.RecipientName2);
                builder.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<string>(this, OnRecipientName2Changed));
                builder.AddComponentParameter(83, "ReadOnly", ReadOnly);
                builder.CloseComponent();
                builder.AddMarkupContent(84, "\r\n            ");
                builder.OpenComponent<SLabelTextBox>(85);
                builder.AddComponentParameter(86, "Label", Loc.GetDeliveryNotesDeliveryNoteShopAddress());
                builder.AddComponentParameter(87, "Value", DeliveryNoteViewModel.Document.RecipientAddress);
                builder.AddComponentParameter(88, "ValueChanged", EventCallback.Factory.Create<string>(this, OnRecipientAddressChanged));
                builder.AddComponentParameter(89, "ReadOnly", ReadOnly);
                builder.CloseComponent();
                builder.AddMarkupContent(90, "\r\n            ");
                builder.OpenComponent<SLabelTextBox>(91);
                builder.AddComponentParameter(92, "Label", Loc.GetDeliveryNotesDeliveryNoteShopPost());
                builder.AddComponentParameter(93, "Value", DeliveryNoteViewModel.Document.RecipientPost);
                builder.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<string>(this, OnRecipientPostChanged));
                builder.AddComponentParameter(95, "ReadOnly", ReadOnly);
                builder.CloseComponent();
                builder.CloseElement();
                // Closes the container opened at sequence 0, ending the plain layout.
                builder.CloseElement();
            }
            else
            {
                // This layout starts at sequence 96, so no sequence number is shared with the
                // plain branch.
                builder.OpenElement(96, "div");
                builder.AddAttribute(97, "class", "delivery-note-head-container");
                builder.OpenElement(98, "div");
                builder.AddAttribute(99, "class", "delivery-note-head-left");

                // OnSelect receives a tuple of the payer info and a selection type; only the info
                // is passed on to OnPayerSelected. AllowButtons is false, and Enabled follows
                // ReadOnly.
                builder.OpenComponent<LegalPersonSearch>(100);
                builder.AddComponentParameter(101, "Id", PayerSearchId);
                builder.AddComponentParameter(102, "Width", "100%");
                builder.AddComponentParameter(103, "Label", Loc.GetDeliveryNotesDeliveryNotePayerId());
                builder.AddComponentParameter(104, "Class", "delivery-note-head-payer");
                builder.AddComponentParameter(105, "OnSelect", EventCallback.Factory.Create<(LegalPersonInfoDto, LegalPersonSelectionType)>(this, result => OnPayerSelected(result.Item1)));
                // The bool from the control decides whether OnPayerClear saves the document.
                builder.AddComponentParameter(106, "OnClear", EventCallback.Factory.Create<bool>(this, OnPayerClear));
                builder.AddComponentParameter(107, "SelectedValue", SelectedPayer);
                builder.AddComponentParameter(108, "Enabled", !ReadOnly);
                builder.AddComponentParameter(109, "AllowButtons", false);
                builder.AddComponentReferenceCapture(110, value => PayerSearch = (LegalPersonSearch)value);
                builder.CloseComponent();
                builder.AddMarkupContent(111, "\r\n            ");

                builder.OpenComponent<SLabelDatePicker<DateTime>>(112);
                builder.AddComponentParameter(113, "Label", Loc.GetDeliveryNotesDeliveryNoteDate());
                builder.AddComponentParameter(114, "ReadOnly", ReadOnly);
                builder.AddComponentParameter(115, "Value", DeliveryNoteViewModel.Document.DeliveryNoteDate);
                builder.AddComponentParameter(116, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, OnDeliveryNoteDateChanged));
                builder.CloseComponent();
                builder.AddMarkupContent(117, "\r\n            ");

                // Bound to the string PriceSegmentId, matched against the Id of the cached price
                // segments. A pick also marks the segment's source as Default.
                builder.OpenComponent<SLabelDropdownList<PriceSegmentDto, string>>(118);
                builder.AddComponentParameter(119, "Label", Loc.GetDeliveryNotesDeliveryNotePriceSegment());
                builder.AddComponentParameter(120, "Value", DeliveryNoteViewModel.Document.PriceSegmentId);
                builder.AddComponentParameter(121, "Data", DeliveryNoteViewModel.CodeTableCacheService.PriceSegments);
                builder.AddComponentParameter(122, "ValueField", "Id");
                builder.AddComponentParameter(123, "ValueChanged", EventCallback.Factory.Create<string>(this, OnPriceSegmentChanged));
                builder.AddComponentParameter(124, "ReadOnly", ReadOnly);
                builder.CloseComponent();
                builder.AddMarkupContent(125, "\r\n            ");

                // Bound to the string DiscountGroup, matched by Id against the cached legal-person
                // discount groups. A pick also marks the group's source as Default.
                builder.OpenComponent<SLabelDropdownList<LegalPersonDiscountGroupDto, string>>(126);
                builder.AddComponentParameter(127, "Label", Loc.GetDeliveryNotesDeliveryNoteDiscountGroup());
                builder.AddComponentParameter(128, "Value", DeliveryNoteViewModel.Document.DiscountGroup);
                builder.AddComponentParameter(129, "Data", DeliveryNoteViewModel.CodeTableCacheService.LegalPersonDiscountGroups);
                builder.AddComponentParameter(130, "ValueField", "Id");
                builder.AddComponentParameter(131, "ValueChanged", EventCallback.Factory.Create<string>(this, OnDiscountGroupChanged));
                builder.AddComponentParameter(132, "ReadOnly", ReadOnly);
                builder.CloseComponent();

                // DeliveryNoteDiscountsOnHead sets how many discount inputs appear: 0 shows none,
                // 1 shows one, 2 shows two, 3 or more shows three. When parameters are missing it
                // defaults to 1.
                if ((DeliveryNoteViewModel.ParameterLoader.CommonParameters?.DeliveryNoteDiscountsOnHead ?? 1) > 0)
                {
                    builder.OpenElement(133, "div");
                    builder.AddAttribute(134, "class", "delivery-note-head-discounts");
                    // Accepts 0 to maxDiscount (100). The DebouceDelay value of 1000 is passed
                    // under that parameter name as it stands. Each value that arrives goes to
                    // OnDiscount1Changed, which asks staff whether to copy it onto the items.
                    builder.OpenComponent<SLabelNumericKeyPadInput>(135);
                    builder.AddComponentParameter(136, "Label", Discount1Text);
                    builder.AddComponentParameter(137, "Class", "delivery-note-head-discount");
                    builder.AddComponentParameter(138, "Value", DeliveryNoteViewModel.Document.DiscountPercent);
                    builder.AddComponentParameter(139, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, OnDiscount1Changed));
                    builder.AddComponentParameter(140, "MinValue", (decimal?)0m);
                    builder.AddComponentParameter(141, "MaxValue", (decimal?)maxDiscount);
                    builder.AddComponentParameter(142, "DebouceDelay", 1000);
                    builder.AddComponentParameter(143, "ReadOnly", ReadOnly);
                    builder.CloseComponent();

                    // The parameter lookup is repeated for each further input. With
                    // DeliveryNoteDiscountsOnHead at 2, this block renders and the next one does
                    // not.
                    if ((DeliveryNoteViewModel.ParameterLoader.CommonParameters?.DeliveryNoteDiscountsOnHead ?? 1) > 1)
                    {
                        builder.OpenComponent<SLabelNumericKeyPadInput>(144);
                        builder.AddComponentParameter(145, "Label", Discount2Text);
                        builder.AddComponentParameter(146, "Class", "delivery-note-head-discount");
                        builder.AddComponentParameter(147, "Value", DeliveryNoteViewModel.Document.DiscountPercent2);
                        builder.AddComponentParameter(148, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, OnDiscount2Changed));
                        builder.AddComponentParameter(149, "MinValue", (decimal?)0m);
                        builder.AddComponentParameter(150, "MaxValue", (decimal?)maxDiscount);
                        builder.AddComponentParameter(151, "DebouceDelay", 1000);
                        builder.AddComponentParameter(152, "ReadOnly", ReadOnly);
                        builder.CloseComponent();
                    }

                    if ((DeliveryNoteViewModel.ParameterLoader.CommonParameters?.DeliveryNoteDiscountsOnHead ?? 1) > 2)
                    {
                        builder.OpenComponent<SLabelNumericKeyPadInput>(153);
                        builder.AddComponentParameter(154, "Label", Discount3Text);
                        builder.AddComponentParameter(155, "Class", "delivery-note-head-discount");
                        builder.AddComponentParameter(156, "Value", DeliveryNoteViewModel.Document.DiscountPercent3);
                        builder.AddComponentParameter(157, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, OnDiscount3Changed));
                        builder.AddComponentParameter(158, "MinValue", (decimal?)0m);
                        builder.AddComponentParameter(159, "MaxValue", (decimal?)maxDiscount);
                        builder.AddComponentParameter(160, "DebouceDelay", 1000);
                        builder.AddComponentParameter(161, "ReadOnly", ReadOnly);
                        builder.CloseComponent();
                    }

                    // Closes the discounts wrapper, which is opened only inside this same if, so
                    // open and close always pair up.
                    builder.CloseElement();
                }

                builder.OpenElement(162, "div");
                builder.AddAttribute(163, "class", "delivery-note-document");
                builder.OpenComponent<SLabelTextBox>(164);
                // The label is a literal string here, not taken from a localizer.
                builder.AddComponentParameter(165, "Label", "Dokument");
                builder.AddComponentParameter(166, "Value", DeliveryNoteViewModel.Document.Document);
                builder.AddComponentParameter(167, "ValueChanged", EventCallback.Factory.Create<string>(this, OnDocumentValueChanged));
                builder.AddComponentParameter(168, "ReadOnly", ReadOnly);
                builder.CloseComponent();
                builder.CloseElement();
                // Closes the left column opened at sequence 98.
                builder.CloseElement();
                builder.AddMarkupContent(169, "\r\n        ");

                builder.OpenElement(170, "div");
                builder.AddAttribute(171, "class", "delivery-note-head-right");
                builder.OpenElement(172, "div");
                builder.AddAttribute(173, "class", "delivery-note-consignation");
                builder.OpenElement(174, "span");
                // The localized consignation caption is added as text content, not as markup.
                builder.AddContent(175, Loc.GetDeliveryNotesDeliveryNoteConsignation());
                builder.CloseElement();
                builder.AddMarkupContent(176, "\r\n                ");
                // The switch sets only Document.Consignation. It does not enable or disable the
                // consignment warehouse box below, whose ReadOnly follows the ReadOnly parameter
                // alone.
                builder.OpenComponent<SSmallSwitch<bool>>(177);
                builder.AddComponentParameter(178, "Value", DeliveryNoteViewModel.Document.Consignation);
                builder.AddComponentParameter(236, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnConsignationChanged));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(179, "            \r\n            ");

                // Same data and matching rules as the main warehouse box. A pick here, by typing
                // or through the dialog, also marks ConsignmentWarehouseSource as Default.
                builder.OpenComponent<SLabelAutoComplete<WarehouseDto>>(180);
                builder.AddComponentParameter(181, "ValueField", "CodeName");
                builder.AddComponentParameter(182, "IdField", "Code");
                builder.AddComponentParameter(183, "SelectedValue", DeliveryNoteViewModel.Document.ConsignmentWarehouse);
                builder.AddComponentParameter(184, "SelectedValueChanged", EventCallback.Factory.Create<WarehouseDto>(this, SelectedConsignmentWarehouseChanged));
                builder.AddComponentParameter(185, "Label", Loc.GetDeliveryNotesDeliveryNoteConsignationWarehouse());
                builder.AddComponentParameter(186, "DisplayText", new Func<WarehouseDto, string>(WarehouseDisplayText));
                builder.AddComponentParameter(187, "DisplayField", "CodeName");
                builder.AddComponentParameter(188, "Filterable", true);
                builder.AddComponentParameter(189, "Data", (IEnumerable<WarehouseDto>)DeliveryNoteViewModel.CodeTableCacheService.Warehouses);
                builder.AddComponentParameter(190, "OnSearchClicked", EventCallback.Factory.Create(this, OnConsignmentWarehouseSearchClicked));
                builder.AddComponentParameter(191, "ReadOnly", ReadOnly);
                builder.AddComponentReferenceCapture(192, value => ConsignmentWarehouseAutoComplete = (SLabelAutoComplete<WarehouseDto>)value);
                builder.CloseComponent();
                builder.AddMarkupContent(193, "\r\n\r\n            ");

                // Editing the invoice book marks its source as Default.
                builder.OpenComponent<SLabelTextBox>(194);
                builder.AddComponentParameter(195, "Value", DeliveryNoteViewModel.Document.InvoiceBookId);
                builder.AddComponentParameter(196, "ValueChanged", EventCallback.Factory.Create<string>(this, OnInvoiceBookChanged));
                builder.AddComponentParameter(197, "Label", Loc.GetDeliveryNotesDeliveryNoteInvoiceBook());
                builder.AddComponentParameter(198, "ReadOnly", ReadOnly);
                builder.CloseComponent();
                builder.AddMarkupContent(199, "\r\n\r\n            ");

                builder.OpenElement(200, "div");
                builder.AddAttribute(201, "class", "delivery-note-payment-dates");
                builder.OpenElement(202, "div");
                builder.AddAttribute(203, "class", "payment-date-left");
                // In this layout payment days and the delivery date are the only editors that move
                // the due date, because the due date box below is fixed read-only.
                builder.OpenComponent<SLabelNumericTextBox<int>>(204);
                builder.AddComponentParameter(205, "Label", Loc.GetDeliveryNotesDeliveryNotePaymentInDays());
                builder.AddComponentParameter(206, "Value", DeliveryNoteViewModel.Document.PaymentInDays);
                builder.AddComponentParameter(207, "Enabled", !ReadOnly);
                builder.AddComponentParameter(208, "Min", 0);
                builder.AddComponentParameter(209, "Max", int.MaxValue);
                builder.AddComponentParameter(210, "ValueChanged", EventCallback.Factory.Create<int>(this, OnPaymentInDaysChanged));
                builder.AddComponentParameter(211, "ReadOnly", ReadOnly);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(212, "\r\n                ");
                builder.OpenElement(213, "div");
                builder.AddAttribute(214, "class", "payment-date-right");
                builder.OpenComponent<SLabelDateInput<DateTime>>(215);
                builder.AddComponentParameter(216, "Label", Loc.GetDeliveryNotesDeliveryNotePaymentDue());
                builder.AddComponentParameter(217, "Value", DeliveryNoteViewModel.Document.PaymentDate);
                // In this layout the payment due date is always read-only, whatever ReadOnly is
                // set to.
                builder.AddComponentParameter(218, "ReadOnly", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(219, "\r\n            ");

                // In this layout the main warehouse box is the last control in the right column.
                // It shares the captured WarehouseAutoComplete reference with the plain layout.
                builder.OpenElement(220, "div");
                builder.AddAttribute(221, "class", "delivery-note-warehouse-container");
                builder.OpenComponent<SLabelAutoComplete<WarehouseDto>>(222);
                builder.AddComponentParameter(223, "ValueField", "CodeName");
                builder.AddComponentParameter(224, "IdField", "Code");
                builder.AddComponentParameter(225, "SelectedValue", DeliveryNoteViewModel.Document.Warehouse);
                builder.AddComponentParameter(226, "SelectedValueChanged", EventCallback.Factory.Create<WarehouseDto>(this, SelectedWarehouseChanged));
                builder.AddComponentParameter(227, "Label", Loc.GetDeliveryNotesDeliveryNoteWarehouse());
                builder.AddComponentParameter(228, "DisplayText", new Func<WarehouseDto, string>(WarehouseDisplayText));
                builder.AddComponentParameter(229, "DisplayField", "CodeName");
                builder.AddComponentParameter(230, "Filterable", true);
                builder.AddComponentParameter(231, "Data", (IEnumerable<WarehouseDto>)DeliveryNoteViewModel.CodeTableCacheService.Warehouses);
                builder.AddComponentParameter(232, "OnSearchClicked", EventCallback.Factory.Create(this, OnWarehouseSearchClicked));
                builder.AddComponentParameter(233, "ReadOnly", ReadOnly);
                builder.AddComponentReferenceCapture(234, value => WarehouseAutoComplete = (SLabelAutoComplete<WarehouseDto>)value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The style block is emitted after either branch, so both layouts use it. Inputs are
            // 34px high, or 48px under a .mobile ancestor. The consignation row is padded to line
            // up with the labelled inputs beside it.
            builder.AddMarkupContent(235, "<style>\r\n    .delivery-note-head-container {\r\n        --delivery-note-head-input-height: 34px;\r\n        display: grid;\r\n        grid-template-columns: repeat(2, minmax(0, 1fr));\r\n        grid-auto-flow: row dense;\r\n        align-items: start;\r\n        gap: 12px 10px;\r\n        padding: 5px;\r\n    }\r\n\r\n    .mobile .delivery-note-head-container {\r\n        --delivery-note-head-input-height: 48px;\r\n    }\r\n\r\n    .delivery-note-head-left,\r\n    .delivery-note-head-right {\r\n        display: contents;\r\n    }\r\n\r\n    .delivery-note-head-left > * {\r\n        grid-column: 1;\r\n    }\r\n\r\n    .delivery-note-head-right > * {\r\n        grid-column: 2;\r\n    }\r\n\r\n    .delivery-note-head-container .label-input {\r\n        margin: 0;\r\n    }\r\n\r\n    .delivery-note-head-container .k-input,\r\n    .delivery-note-head-container .k-picker,\r\n    .delivery-note-head-container .LegalPersonContainer .tb-btn-container .k-input {\r\n        height: var(--delivery-note-head-input-height);\r\n        min-height: var(--delivery-note-head-input-height);\r\n    }\r\n\r\n    .delivery-note-head-container .LegalPersonContainer,\r\n    .delivery-note-head-container .LegalPersonContainer .tb-btn-container {\r\n        height: auto;\r\n    }\r\n\r\n    .delivery-note-head-left > *,\r\n    .delivery-note-head-right > *,\r\n    .delivery-note-payment-dates > * {\r\n        min-width: 0;\r\n    }\r\n\r\n    .delivery-note-payment-dates {\r\n        display: grid;\r\n        grid-template-columns: repeat(2, minmax(0, 1fr));\r\n        gap: 10px;\r\n    }\r\n\r\n    .delivery-note-consignation {\r\n        min-height: calc(var(--delivery-note-head-input-height) + 20px);\r\n        align-self: stretch;\r\n        display: flex;\r\n        align-items: center;\r\n        gap: 10px;\r\n        padding-top: 20px;\r\n    }\r\n\r\n    .delivery-note-head-discounts {\r\n        display: flex;\r\n        gap: 10px;\r\n        width: 100%;\r\n    }\r\n\r\n    .delivery-note-head-discount {\r\n        flex: 1;\r\n        min-width: 0;\r\n    }\r\n\r\n    .delivery-note-head-payer .tb-btn-container .k-autocomplete input {\r\n        font-size: 14px;\r\n        padding-right: 8px;\r\n    }\r\n</style>");
        }
        
        /// <summary>
        /// Runs before the first render, so the child control references are all still null
        /// throughout this method.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The labels are set before anything renders, so the first render already shows the
            // configured or localized text.
            SetDiscountLabels();

            // The empty first entry gives the payment method list a blank choice ahead of the
            // cached types.
            PaymentMethodTypes.Add(new());
            PaymentMethodTypes.AddRange(DeliveryNoteViewModel.CodeTableCacheService.PaymentMethodTypes);
            
            // An empty string stands for no legal person.
            SelectedLegalPersonId = DeliveryNoteViewModel.Document.LegalPerson?.Id ?? string.Empty;

            // The default warehouse comes from the current POS device's business premise and
            // device Id, with empty strings used when there is no current device.
            var defaultWarehouse = await Mediator.Send(new GetWarehouseQuery
            {
                BusinessPremiseId = AppContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
                ElectronicDeviceID = AppContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty
            });
            // A null query result leaves DefaultWarehouseCode null.
            DefaultWarehouseCode = defaultWarehouse?.Code;

            // Refresh runs here before the first render, when the autocomplete and payer
            // references are still null, so only the default-warehouse save and the state update
            // take effect.
            await Refresh();
        }

        /// <summary>
        /// The default warehouse is applied after the first render too, because Refresh during
        /// initialization runs before the autocomplete reference is captured and so cannot set the
        /// control.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The base call runs first and the logic below runs only once, on the first render.
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // A read-only document is never given a default warehouse.
                if (string.IsNullOrEmpty(DeliveryNoteViewModel.Document.WarehouseId) && !ReadOnly)
                {
                    // With a null default this writes an empty string, so WarehouseId stays empty,
                    // but OnDocumentChanged still sends a save. For example, with a default of
                    // "01", initialization already set WarehouseId to "01", so this block is
                    // skipped and no second save goes out.
                    DeliveryNoteViewModel.Document.WarehouseId = DefaultWarehouseCode ?? string.Empty;
                    await OnDocumentChanged();
                }

                // Both layouts render a warehouse autocomplete, so after the first render this
                // reference is normally set.
                if (WarehouseAutoComplete != null)
                {
                    // The Warehouse object is preferred when the document holds one. Otherwise the
                    // control is set from WarehouseId, which may be the default code just written.
                    if (DeliveryNoteViewModel.Document.Warehouse != null)
                    {
                        await WarehouseAutoComplete.SetByObject(DeliveryNoteViewModel.Document.Warehouse);
                    }
                    else
                    {
                        await WarehouseAutoComplete.SetById(DeliveryNoteViewModel.Document.WarehouseId);
                    }
                }
                    
                // Initialization ran Refresh while PayerSearch was still null, so this is the
                // first point at which the payer control can be filled from PayerId.
                await RefreshPayerSearch();
            }
        }

        /// <summary>
        /// Passed as DisplayText alongside DisplayField, so the list items and the selected text
        /// both read CodeName.
        /// </summary>
        private string WarehouseDisplayText(WarehouseDto warehouse) => warehouse.CodeName;
        /// <summary>
        /// Same pattern for payment methods, showing IdName.
        /// </summary>
        private string PaymentMethodTypeDisplayText(PaymentMethodTypeDto paymentMethodType) => paymentMethodType.IdName;

        private async Task OnWarehouseSearchClicked()
        {
            // The warehouse dialog result is applied without a save; only the consignment dialog
            // below calls OnDocumentChanged.
            var (Item1, Item2) = await PosDialogService.GetCodeTableDialog<Core.Domain.Client.Entities.Warehouse, WarehouseDto>();
            // Only when the first tuple value is true are the document and the control changed;
            // otherwise the pick is dropped.
            if (Item1)
            {
                DeliveryNoteViewModel.Document.Warehouse = Item2;
                DeliveryNoteViewModel.Document.WarehouseId = Item2?.Code ?? string.Empty;
                // The control is set by the picked Code. When no reference is captured, the
                // fallback awaits an already completed task.
                await (WarehouseAutoComplete?.SetById(Item2?.Code) ?? Task.CompletedTask);
            }
        }

        private async Task OnConsignmentWarehouseSearchClicked()
        {
            // Uses the same Warehouse code-table dialog as the main warehouse search.
            var (Item1, Item2) = await PosDialogService.GetCodeTableDialog<Core.Domain.Client.Entities.Warehouse, WarehouseDto>();
            if (Item1)
            {
                DeliveryNoteViewModel.Document.ConsignmentWarehouse = Item2;
                // A null pick stores a null object and an empty Id.
                DeliveryNoteViewModel.Document.ConsignmentWarehouseId = Item2?.Code ?? string.Empty;
                // Picking a consignment warehouse by hand marks its source as BusinessPremise, as
                // the other manual overrides do.
                DeliveryNoteViewModel.Document.ConsignmentWarehouseSource = DeliveryNoteSuggestionSource.Default;
                await (ConsignmentWarehouseAutoComplete?.SetById(Item2?.Code) ?? Task.CompletedTask);
                // Unlike the main warehouse search, this handler saves right after applying the
                // pick.
                await OnDocumentChanged();
            }
        }

        private async Task OnPaymentMethodTypeSearchClicked()
        {
            // The filter passes every type when no payment method is set or it is "0"; otherwise
            // only the current type is offered.
            var (Item1, Item2) = await PosDialogService.GetCodeTableDialog<Core.Domain.Client.Entities.PaymentMethodType, PaymentMethodTypeDto>(EntityFilter: (paymentMethodType) => string.IsNullOrEmpty(DeliveryNoteViewModel.Document.PaymentMethodType) ||
                DeliveryNoteViewModel.Document.PaymentMethodType.Equals("0") ||
                (DeliveryNoteViewModel.Document.PaymentMethodType != null &&
                paymentMethodType.Id.Equals(DeliveryNoteViewModel.Document.PaymentMethodType)));

            // Any result other than a true first value leaves the document untouched.
            if (Item1)
            {
                // Only the object is set here, not PaymentMethodType, and nothing is saved; the
                // autocomplete's change callback may do both.
                DeliveryNoteViewModel.Document.PaymentMethodTypeObj = Item2;
                // The control is set by the picked Id, or by null when the dialog gave no object.
                await (PaymentMethodTypeAutoComplete?.SetById(Item2?.Id) ?? Task.CompletedTask);
            }
        }

        /// <summary>
        /// Each recipient handler writes one field and saves straight away.
        /// </summary>
        private Task OnRecipientNameChanged(string value)
        {
            DeliveryNoteViewModel.Document.RecipientName = value;
            return OnDocumentChanged();
        }

        private Task OnRecipientName2Changed(string value)
        {
            DeliveryNoteViewModel.Document.RecipientName2 = value;
            return OnDocumentChanged();
        }

        private Task OnRecipientAddressChanged(string value)
        {
            DeliveryNoteViewModel.Document.RecipientAddress = value;
            return OnDocumentChanged();
        }

        private Task OnRecipientPostChanged(string value)
        {
            DeliveryNoteViewModel.Document.RecipientPost = value;
            return OnDocumentChanged();
        }

        /// <summary>
        /// A null warehouse clears both the object and the Id, the Id becoming an empty string.
        /// </summary>
        private Task SelectedWarehouseChanged(WarehouseDto warehouse)
        {
            DeliveryNoteViewModel.Document.Warehouse = warehouse;
            DeliveryNoteViewModel.Document.WarehouseId = warehouse?.Code ?? string.Empty;

            return OnDocumentChanged();
        }

        /// <summary>
        /// Free document text entered in the payer layout.
        /// </summary>
        private Task OnDocumentValueChanged(string document)
        {
            DeliveryNoteViewModel.Document.Document = document;
            return OnDocumentChanged();
        }

        /// <summary>
        /// Toggling consignation changes only this flag. The consignment warehouse and its source
        /// stay as they were.
        /// </summary>
        private Task OnConsignationChanged(bool consignation)
        {
            DeliveryNoteViewModel.Document.Consignation = consignation;
            return OnDocumentChanged();
        }

        /// <summary>
        /// Any edit by staff, including clearing to null, marks the consignment warehouse source as
        /// Default.
        /// </summary>
        private Task SelectedConsignmentWarehouseChanged(WarehouseDto warehouse)
        {
            DeliveryNoteViewModel.Document.ConsignmentWarehouse = warehouse;
            DeliveryNoteViewModel.Document.ConsignmentWarehouseId = warehouse?.Code ?? string.Empty;
            DeliveryNoteViewModel.Document.ConsignmentWarehouseSource = DeliveryNoteSuggestionSource.Default;

            return OnDocumentChanged();
        }

        /// <summary>
        /// A null pick stores a null object and an empty Id. Both are written here, unlike the
        /// dialog path, which sets only the object.
        /// </summary>
        private Task SelectedPaymentMethodTypeChanged(PaymentMethodTypeDto paymentMethodType)
        {
            DeliveryNoteViewModel.Document.PaymentMethodTypeObj = paymentMethodType;
            DeliveryNoteViewModel.Document.PaymentMethodType = paymentMethodType?.Id ?? string.Empty;

            return OnDocumentChanged();
        }

        /// <summary>
        /// The document's PaymentInDays setter also moves PaymentDate to the delivery date plus these
        /// days, so the due date follows here in both layouts.
        /// </summary>
        private Task OnPaymentInDaysChanged(int days)
        {
            DeliveryNoteViewModel.Document.PaymentInDays = days;

            return OnDocumentChanged();
        }

        /// <summary>
        /// Changing the due date directly does not change PaymentInDays, so the two can disagree
        /// until the next change to the days or the delivery date.
        /// </summary>
        private Task OnPaymentDateChanged(DateTime date)
        {
            DeliveryNoteViewModel.Document.PaymentDate = date;

            return OnDocumentChanged();
        }

        private Task OnDeliveryNoteDateChanged(DateTime date)
        {
            // The date is stored first because the next step reads it back from the document to
            // work out the due date.
            DeliveryNoteViewModel.Document.DeliveryNoteDate = date;
            // The due date follows the delivery date plus the payment days; for example, a date of
            // the 10th with 30 days gives the 9th or 10th of the next month, depending on month
            // length.
            DeliveryNoteViewModel.Document.PaymentDate = DeliveryNoteViewModel.Document.DeliveryNoteDate.AddDays(DeliveryNoteViewModel.Document.PaymentInDays);

            return OnDocumentChanged();
        }

        private Task OnInvoiceBookChanged(string invoiceBookId)
        {
            // A manual invoice book edit marks its source as Default, like the other manual
            // overrides.
            DeliveryNoteViewModel.Document.InvoiceBookId = invoiceBookId;
            DeliveryNoteViewModel.Document.InvoiceBookSource = DeliveryNoteSuggestionSource.Default;

            return OnDocumentChanged();
        }

        /// <summary>
        /// Takes the dropdown's pick, may replace it after prompts, writes it to the header and
        /// optionally to every item, then recalculates the items, refreshes the issue button and
        /// saves. The only exit without saving is declining the Taxed confirmation.
        /// </summary>
        private async Task OnTransactionTypeChanged(TransactionType transactionType)
        {
            // The lambda reads Document.TransactionType when it runs, not when it is built, so it
            // names the old type only until line 624 assigns the new one.
            Func<Model.DeliveryNote.TransactionTypeModel, bool> transactionTypePredicate = f => f.Id == DeliveryNoteViewModel.Document.TransactionType;

            // Set only when the Taxed confirmation has rewritten every item; it then suppresses
            // the second item prompt further down.
            bool AllItemsChanged = false;

            // The VAT and intra-EU prompts only apply when a payer with an Id is set; with no
            // payer the chosen type goes straight to the item checks.
            if (DeliveryNoteViewModel.Document.LegalPerson != null && !string.IsNullOrEmpty(DeliveryNoteViewModel.Document.LegalPerson.Id))
            {
                // A payer whose VATLiability is not Yes cannot take Article76a. A yes answer swaps
                // the pick to Taxed; anything else, including null, keeps Article76a.
                if (DeliveryNoteViewModel.Document.LegalPerson.VATLiability != VATLiability.Yes && transactionType == TransactionType.Article76a)
                {
                    // The payer's name is placed into a localized message that is shown as markup.
                    var result = await DialogService.ShowYesNoMessageBox(CommonLoc.GetCommonTextError(), (MarkupString)Loc.GetDeliveryNotesDeliveryNote76aInvalid(DeliveryNoteViewModel.Document.LegalPerson?.Name));
                    if (result == true)
                    {
                        transactionType = TransactionType.Taxed;
                    }
                }
                else if (!DeliveryNoteViewModel.Country.GetCode().Equals(DeliveryNoteViewModel.Document.LegalPerson.CountryCode) && DeliveryNoteViewModel.Document.LegalPerson.Country != null && DeliveryNoteViewModel.Document.LegalPerson.Country.EU)
                {
                    // Reached only when the Article 76a case did not apply. It covers a payer
                    // whose CountryCode differs from the view model's country and whose Country is
                    // flagged EU. The message names the header's current type and UntaxedItemEU,
                    // and a yes answer swaps the pick to UntaxedItemEU.
                    var result = await DeliveryNoteViewModel.DialogService.ShowYesNoMessageBox(Loc.GetDeliveryNotesDeliveryNoteTransactionType(),
                        Loc.GetDeliveryNotesDeliveryNoteChangeTransactionType(DeliveryNoteViewModel.TransactionTypeList .FirstOrDefault(transactionTypePredicate)?.Name,
                                                                                            DeliveryNoteViewModel.TransactionTypeList.FirstOrDefault(f => f.Id == TransactionType.UntaxedItemEU)?.Name));
                    if (result == true)
                    {
                        transactionType = TransactionType.UntaxedItemEU;
                    }
                }
            }

            // Only a switch to VATPayer checks the items first, because items on another type have
            // had their VAT zeroed and must get their stored original rates back. Declining that
            // confirmation returns early, so the header type and the items stay unchanged.
            if (transactionType == TransactionType.Taxed)
            {
                // With no items, or with every item already on Taxed, no prompt appears, and the
                // flow goes straight on to the general item prompt below.
                if (DeliveryNoteViewModel.Document.Items.Any(f => f.TransactionType != TransactionType.Taxed))
                {
                    // Two localized messages are joined with a line break and shown as markup. The
                    // names come from the header's current type and from Taxed.
                    var result = await DeliveryNoteViewModel.DialogService.ShowConfirmCancelMessageBox(Loc.GetDeliveryNotesDeliveryNoteTransactionType()!,
                        (MarkupString)(Loc.GetDeliveryNotesDeliveryNoteTransactionTypeNotAllowed() + "<br />" +
                        Loc.GetDeliveryNotesDeliveryNoteChangeTransactionTypeAllItems(DeliveryNoteViewModel.TransactionTypeList.FirstOrDefault(transactionTypePredicate)?.Name,
                                                                                                              DeliveryNoteViewModel.TransactionTypeList.FirstOrDefault(f => f.Id == TransactionType.Taxed)?.Name)));
                    // Anything but true, including null, takes the else branch and leaves the
                    // whole method early.
                    if (result == true)
                    {
                        // The header type is set before the loop because each item copies it from
                        // the header, not from the parameter.
                        DeliveryNoteViewModel.Document.TransactionType = transactionType;

                        //Document Items
                        foreach (var item in DeliveryNoteViewModel.Document.Items)
                        {
                            item.TransactionType = DeliveryNoteViewModel.Document.TransactionType;
                            // This branch cannot run here, since the header was just set to
                            // VATPayer; every item goes through the restore branch and takes back
                            // its Original* values.
                            if (item.TransactionType != TransactionType.Taxed)
                            {
                                item.OriginalVATRateId = item.VATRateId;
                                item.OriginalVATRate = item.VATRate;
                                item.OriginalVATAmount = item.VATAmount;

                                item.VATRateId = "N";
                                item.VATRate = 0;
                                item.VATAmount = 0;
                            }
                            else
                            {
                                // Each item gets back the rate Id, rate and amount stored when it
                                // last left Taxed.
                                item.VATRateId = item.OriginalVATRateId;
                                item.VATRate = item.OriginalVATRate;
                                item.VATAmount = item.OriginalVATAmount;
                            }
                        }

                        // Recorded so that the general prompt below is not shown a second time.
                        AllItemsChanged = true;
                    }
                    else
                    {
                        // Leaving here also skips the item recalculation, the button refresh and
                        // the save.
                        return;
                    }
                }
            }

            // From here on the header always takes the new type, whatever was answered in the VAT
            // or intra-EU prompts above.
            DeliveryNoteViewModel.Document.TransactionType = transactionType;

            // If every item was already switched in the VATPayer confirmation, the second prompt
            // is skipped so staff are not asked twice.
            if (!AllItemsChanged)
            {
                // Unlike transactionTypePredicate, which reads the header type at call time and so
                // now sees the new value, this predicate captures the chosen type; both names in
                // the message therefore come out as the new type.
                var TransactionTypePredicate = (Model.DeliveryNote.TransactionTypeModel f) => f.Id == transactionType;

                // Enter confirms this prompt. It is shown even when the chosen type equals the one
                // the header already had.
                var result = await DeliveryNoteViewModel.DialogService.ShowYesNoMessageBox(Loc.GetDeliveryNotesDeliveryNoteTransactionType()!,
                    Loc.GetDeliveryNotesDeliveryNoteChangeTransactionTypeAllItems(DeliveryNoteViewModel.TransactionTypeList.FirstOrDefault(transactionTypePredicate)?.Name,
                                                                                                DeliveryNoteViewModel.TransactionTypeList.FirstOrDefault(TransactionTypePredicate)?.Name),
                    dialogOptions: options => options.EnterConfirms = true);

                // Answering no leaves each item on its old type while the header holds the new
                // one; the recalculation and save below still run.
                if (result == true)
                {
                    //Document Items
                    foreach (var item in DeliveryNoteViewModel.Document.Items)
                    {
                        // Read before the item's type is overwritten, because the overwrite would
                        // hide whether the item is leaving Taxed.
                        var wasTaxed = item.TransactionType == TransactionType.Taxed;
                        item.TransactionType = DeliveryNoteViewModel.Document.TransactionType;
                        // Saving before zeroing lets a later switch back to VATPayer restore the
                        // rate. Only an item leaving VATPayer is saved: one already on another
                        // non-VATPayer type carries the zeroed values and keeps the Original*
                        // values saved when it left VATPayer.
                        if (item.TransactionType != TransactionType.Taxed)
                        {
                            if (wasTaxed)
                            {
                                item.OriginalVATRateId = item.VATRateId;
                                item.OriginalVATRate = item.VATRate;
                                item.OriginalVATAmount = item.VATAmount;
                            }

                            // For example, an item on Taxed with VATRate 22 and VATAmount 4.40
                            // moving to UntaxedItemEU first stores 22 and 4.40 in its Original
                            // fields and then gets "N", 0 and 0. A later switch back to Taxed
                            // copies 22 and 4.40 back.
                            item.VATRateId = "N";
                            item.VATRate = 0;
                            item.VATAmount = 0;
                        }
                        else
                        {
                            // Items never zeroed still hold their default Original* values, so a
                            // restore here copies whatever those defaults are.
                            item.VATRateId = item.OriginalVATRateId;
                            item.VATRate = item.OriginalVATRate;
                            item.VATAmount = item.OriginalVATAmount;
                        }
                    }
                }
            }

            // Items are recalculated even when nothing on them changed, because the header type
            // can affect totals and the issue button text.
            await DeliveryNoteViewModel.RecalculateAllDeliveryNoteItems();
            // IssueDeliveryNoteButton can be null, and then the refresh is skipped.
            await (DeliveryNoteViewModel.IssueDeliveryNoteButton?.RefreshButtonText() ?? Task.CompletedTask);

            // The header type is saved together with any item changes in one update of the whole
            // document.
            await OnDocumentChanged();
        }

        /// <summary>
        /// Public, so a parent can report a legal person Id; the Id is passed on through
        /// OnLegalPersonIdChanged.
        /// </summary>
        public Task LegalPersonIdChanged(string? id)
        {
            // This can store null, although the other setters use an empty string.
            SelectedLegalPersonId = id;
            return OnLegalPersonIdChanged.InvokeAsync(id);
        }

        /// <summary>
        /// Sets only the payer and PayerId. The legal person, recipient fields and transaction type
        /// are left alone.
        /// </summary>
        private async Task OnPayerSelected(LegalPersonInfoDto payer)
        {
            SelectedPayer = payer;
            DeliveryNoteViewModel.Document.PayerId = payer?.Id ?? string.Empty;
            // A null payer writes an empty PayerId and still saves.
            await OnDocumentChanged();
        }

        /// <summary>
        /// SelectedPayer and PayerId are always cleared; the flag decides only whether a save
        /// follows.
        /// </summary>
        private Task OnPayerClear(bool onChangeTrigger)
        {
            SelectedPayer = null;
            DeliveryNoteViewModel.Document.PayerId = string.Empty;
            return onChangeTrigger ? OnDocumentChanged() : Task.CompletedTask;
        }

        /// <summary>
        /// Recipient fields are always overwritten from the legal person; with null they are all
        /// cleared to empty, RecipientName2 is always cleared, and the VAT prompts are skipped.
        /// </summary>
        public async Task OnLegalPersonChanged(LegalPersonDto legalPerson)
        {
            // Public, so the parent can push a new legal person in. The Id is tracked as an empty
            // string when legalPerson is null.
            SelectedLegalPersonId = legalPerson?.Id ?? string.Empty;
            DeliveryNoteViewModel.Document.RecipientName = legalPerson?.Name ?? string.Empty;
            DeliveryNoteViewModel.Document.RecipientName2 = string.Empty;
            DeliveryNoteViewModel.Document.RecipientAddress = legalPerson?.FullAddress ?? string.Empty;
            DeliveryNoteViewModel.Document.RecipientPost = legalPerson?.FullPostalCode ?? string.Empty;

            // The transaction-type prompts run only when a legal person was given.
            if (legalPerson != null)
            {
                // This checks Document.LegalPerson, not the legalPerson argument, so it tests
                // whatever payer the document holds when this runs, which may still be the
                // previous one.
                if (DeliveryNoteViewModel.Document.TransactionType == TransactionType.Article76a && DeliveryNoteViewModel.Document.LegalPerson?.VATLiability != VATLiability.Yes)
                {
                    // The message names the document's own legal person, which is the same object
                    // the check above read.
                    var result = await DialogService.ShowYesNoMessageBox(CommonLoc.GetCommonTextError(), (MarkupString)Loc.GetDeliveryNotesDeliveryNote76aInvalid(DeliveryNoteViewModel.Document.LegalPerson?.Name));
                    if (result == true)
                    {
                        DeliveryNoteViewModel.Document.TransactionType = TransactionType.Taxed;
                    }
                }
                else if (legalPerson.Country != null && !legalPerson.Country.Abbreviation.Equals(DeliveryNoteViewModel.Country.GetCode()) && legalPerson.Country.EU)
                {
                    // Here the EU test compares the given person's Country.Abbreviation with the
                    // view model's country code. The message names the header's current type and
                    // UntaxedItemEU.
                    var result = await DeliveryNoteViewModel.DialogService.ShowYesNoMessageBox(Loc.GetDeliveryNotesDeliveryNoteTransactionType(),
                        Loc.GetDeliveryNotesDeliveryNoteChangeTransactionType(DeliveryNoteViewModel.TransactionTypeList.FirstOrDefault(f => f.Id == DeliveryNoteViewModel.Document.TransactionType)?.Name,
                                                                                            DeliveryNoteViewModel.TransactionTypeList.FirstOrDefault(f => f.Id == TransactionType.UntaxedItemEU)?.Name));
                    if (result == true)
                    {
                        // Only the header type changes here. Items keep their type and VAT fields,
                        // and nothing is recalculated, unlike in OnTransactionTypeChanged.
                        DeliveryNoteViewModel.Document.TransactionType = TransactionType.UntaxedItemEU;
                    }
                }
            }
            
            // The document is saved even if both prompts were declined, because the recipient
            // fields have already changed.
            await OnDocumentChanged();
            // Re-rendering through InvokeAsync lets the recipient boxes show the new values even
            // when this is called from outside the renderer's context.
            await InvokeAsync(StateHasChanged);
        }

        private Task OnPriceSegmentChanged(string priceSegment)
        {
            DeliveryNoteViewModel.Document.PriceSegmentId = priceSegment;
            // A manual price segment choice marks its source as Default.
            DeliveryNoteViewModel.Document.PriceSegmentSource = DeliveryNoteSuggestionSource.Default;

            return OnDocumentChanged();
        }

        private Task OnDiscountGroupChanged(string discountGroup)
        {
            DeliveryNoteViewModel.Document.DiscountGroup = discountGroup;
            // A manual discount group choice marks its source as Default.
            DeliveryNoteViewModel.Document.DiscountGroupSource = DeliveryNoteSuggestionSource.Default;

            return OnDocumentChanged();
        }

        private void SetDiscountLabels()
        {
            // A configured name is used as the label when it is non-empty; otherwise the localized
            // default is shown.
            Discount1Text = !string.IsNullOrEmpty(DeliveryNoteViewModel.ParameterLoader.CommonParameters?.Discount1Name ?? string.Empty) ? (DeliveryNoteViewModel.ParameterLoader.CommonParameters?.Discount1Name ?? string.Empty) : Loc.GetDeliveryNotesDeliveryNoteDiscount1();
            // For example, a Discount2Name of "Cash" labels the second input "Cash"; a null or
            // empty name falls back to the localized Discount2 text.
            Discount2Text = !string.IsNullOrEmpty(DeliveryNoteViewModel.ParameterLoader.CommonParameters?.Discount2Name ?? string.Empty) ? (DeliveryNoteViewModel.ParameterLoader.CommonParameters?.Discount2Name ?? string.Empty) : Loc.GetDeliveryNotesDeliveryNoteDiscount2();
            Discount3Text = !string.IsNullOrEmpty(DeliveryNoteViewModel.ParameterLoader.CommonParameters?.Discount3Name ?? string.Empty) ? (DeliveryNoteViewModel.ParameterLoader.CommonParameters?.Discount3Name ?? string.Empty) : Loc.GetDeliveryNotesDeliveryNoteDiscount3();
        }

        private Task OnDiscount1Changed(decimal? value)
        {
            // The header value is stored before the prompt, so it is kept whatever staff answer.
            DeliveryNoteViewModel.Document.DiscountPercent = value;
            
            // The setter lambda lets one routine serve all three discount slots, each writing its
            // own field on the items.
            return OnHeadDiscountChanged(value, (item, discount) => item.DiscountPercent = discount);
        }

        private Task OnDiscount2Changed(decimal? value)
        {
            DeliveryNoteViewModel.Document.DiscountPercent2 = value;

            return OnHeadDiscountChanged(value, (item, discount) => item.DiscountPercent2 = discount);
        }

        private Task OnDiscount3Changed(decimal? value)
        {
            DeliveryNoteViewModel.Document.DiscountPercent3 = value;

            return OnHeadDiscountChanged(value, (item, discount) => item.DiscountPercent3 = discount);
        }

        /// <summary>
        /// The header discount is stored before staff are asked; answering no still saves the new
        /// header value but leaves every item's discount as it was.
        /// </summary>
        private async Task OnHeadDiscountChanged(decimal? value, Action<DeliveryNoteItemDto, decimal?> setItemDiscount)
        {
            // Enter confirms. The question is asked on every change, including a change to null.
            var result = await DialogService.ShowYesNoMessageBox(CommonLoc.GetCommonTextWarning(), 
                                                                 Loc.GetDeliveryNotesDeliveryNoteDiscountSetItems(),
                                                                 dialogOptions: options => options.EnterConfirms = true);
            // On yes, every item whose Type is neither "B" nor "V" takes the header value, and a
            // null value clears the item's discount. Items of those two types keep their own
            // discount.
            if (result == true)
            {
                //Document Items
                foreach (var item in DeliveryNoteViewModel.Document.Items.Where(f => f.Type != "B" && f.Type != "V"))
                {
                    setItemDiscount(item, value);
                }

                // Items are recalculated after the loop so that totals reflect every item's new
                // discount.
                await DeliveryNoteViewModel.RecalculateAllDeliveryNoteItems();
                // The ready-to-edit state and the item grid are refreshed only when staff agree,
                // since items are unchanged otherwise.
                await (DeliveryNoteViewModel.RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.Refresh() ?? Task.CompletedTask);
                // The item grid is refreshed only when it has been set on the view model.
                if (DeliveryNoteViewModel.RegisterDeliveryNoteItems != null)
                {
                    DeliveryNoteViewModel.RegisterDeliveryNoteItems.RecalculateData();
                }
            }

            // The header value set before the prompt is saved whatever the answer.
            await OnDocumentChanged();
        }

        /// <summary>
        /// Every handler saves through here; in read-only mode the in-memory document may still
        /// change but nothing is sent.
        /// </summary>
        private async Task OnDocumentChanged()
        {
            if (!ReadOnly)
            {
                // The command carries the whole document object, not only the field that changed.
                var command = new UpdateDeliveryNoteCommand()
                {
                    DeliveryNote = DeliveryNoteViewModel.Document
                };

                await Mediator.Send(command);
            }
        }

        /// <summary>
        /// This runs on the renderer's dispatcher, so it can be called from outside the component's
        /// sync context.
        /// </summary>
        public Task Refresh()
        {
            return InvokeAsync(async () =>
            {
                // An empty string again stands for no legal person.
                SelectedLegalPersonId = DeliveryNoteViewModel.Document.LegalPerson?.Id ?? string.Empty;

                // The payer is refreshed before the warehouse default is applied. It does nothing
                // while the payer control reference is still null.
                await RefreshPayerSearch();

                // An empty warehouse falls back to the device's default code; if no default was
                // found, WarehouseId stays empty but a save still goes out.
                if (string.IsNullOrEmpty(DeliveryNoteViewModel.Document.WarehouseId) && !ReadOnly)
                {
                    DeliveryNoteViewModel.Document.WarehouseId = DefaultWarehouseCode ?? string.Empty;
                    await OnDocumentChanged();
                }
                
                // Done only when the reference exists; during initialization it does not, so the
                // control is first set after the first render.
                if (WarehouseAutoComplete != null)
                {
                    if (DeliveryNoteViewModel.Document.Warehouse != null)
                    {
                        await WarehouseAutoComplete.SetByObject(DeliveryNoteViewModel.Document.Warehouse);
                    }
                    else
                    {
                        await WarehouseAutoComplete.SetById(DeliveryNoteViewModel.Document.WarehouseId);
                    }
                }
                    
                // This reference exists only in the plain layout, so the payer layout skips this
                // step.
                if (PaymentMethodTypeAutoComplete != null)
                {
                    // The control is set from the stored Id, not from PaymentMethodTypeObj.
                    await PaymentMethodTypeAutoComplete.SetById(DeliveryNoteViewModel.Document.PaymentMethodType);
                }

                // Queues a re-render so every box bound to the document shows the refreshed
                // values.
                await InvokeAsync(StateHasChanged);
            });
        }

        /// <summary>
        /// The payer control exists only when DeliveryNoteHeadMode is 1; in any other mode, or
        /// before the first render captures the reference, this does nothing.
        /// </summary>
        private async Task RefreshPayerSearch()
        {
            // The render shows the payer control for any nonzero mode, but this check passes only
            // for mode 1. With mode 2 or higher the control is therefore not filled from PayerId.
            if (PayerSearch is null || (DeliveryNoteViewModel.ParameterLoader.CommonParameters?.DeliveryNoteHeadMode ?? 0) != 1)
            {
                return;
            }

            // A null PayerId is treated as empty.
            var payerId = DeliveryNoteViewModel.Document.PayerId ?? string.Empty;
            if (string.IsNullOrEmpty(payerId))
            {
                SelectedPayer = null;
                // The two false arguments are passed the same way to every Clear and SetPartner
                // call here.
                await PayerSearch.Clear(false, false);
                return;
            }

            // The lookup is skipped when both the cached payer and the control already show this
            // Id, so repeated refreshes do not query again.
            if (SelectedPayer?.Id == payerId && PayerSearch.SelectedPartner?.Id == payerId)
            {
                // Neither the cached payer nor the control changes when both already hold this Id.
                return;
            }

            // A PayerId that cannot be resolved clears the control but stays on the document.
            SelectedPayer = await GetPayerById(payerId);
            // A resolved payer is pushed into the control together with the cached SelectedPayer.
            if (SelectedPayer != null)
            {
                await PayerSearch.SetPartner(SelectedPayer, false, false);
            }
            else
            {
                await PayerSearch.Clear(false, false);
            }
        }

        /// <summary>
        /// The query result comes first; if it fails or returns no data, the cached legal-person
        /// table is the fallback, mapped field by field into the search DTO.
        /// </summary>
        private async Task<LegalPersonSearchDto?> GetPayerById(string payerId)
        {
            // A result counts only when Succeeded is true and Data is not null; a null result or a
            // failure falls through to the cache.
            var result = await Mediator.Send(new GetLegalPersonByIdQuery { Id = payerId });
            if (result?.Succeeded == true && result.Data != null)
            {
                return result.Data;
            }

            // Equals is called on each cached Id, so a cached entry with a null Id would throw
            // here.
            var legalPerson = DeliveryNoteViewModel.CodeTableCacheService.LegalPersons.FirstOrDefault(f => f.Id.Equals(payerId));
            if (legalPerson is null)
            {
                return null;
            }

            // Only the listed fields are copied; any other property of the search DTO keeps its
            // default.
            return new LegalPersonSearchDto
            {
                Id = legalPerson.Id,
                Name = legalPerson.Name,
                Address = legalPerson.Address,
                StreetNumber = legalPerson.StreetNumber,
                PostCode = legalPerson.PostCode,
                City = legalPerson.City,
                CountryCode = legalPerson.CountryCode,
                VatNumber = legalPerson.VatNumber,
                RegistrationNumber = legalPerson.RegistrationNumber,
                IdentificationNumber = legalPerson.IdentificationNumber,
                IBANNumber = legalPerson.IBANNumber,
                PhoneNumber = legalPerson.PhoneNumber,
                GSM = legalPerson.GSM,
                EMail = legalPerson.EMail,
                VATLiability = legalPerson.VATLiability,
                Country = legalPerson.Country,
                LegalPersonType = legalPerson.LegalPersonType
            };
        }

        /// <summary>
        /// Sets only the Id, leaves PaymentMethodTypeObj as it was, and then saves.
        /// </summary>
        private Task OnPaymentMethodTypeChanged(string paymentMethod)
        {
            DeliveryNoteViewModel.Document.PaymentMethodType = paymentMethod;
            
            return OnDocumentChanged();
        }
    }
}
