/*
 * Renders the extended edit form for one delivery-note line item as a hand-built Blazor render
 * tree. The left column holds item, quantity, discount, price and VAT inputs, and the right column
 * holds accounting lookups, a work order field and calculation summaries. Input callbacks write
 * straight into ItemToEdit, which the base class supplies; price, discount and VAT-rate changes
 * then pass the item to the injected calculation service, and the read-only value fields show what
 * it leaves on the item at the next render. Each lookup is an autocomplete over a parameter list,
 * backed by a search dialog whose pick is pushed into the captured autocomplete instance. On
 * initialization, the inherited VAT rate list is cut down to rates the VAT provider returns.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Presentation.Client.Services.Dialog;
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class DocumentItemExtendedDialogContent<TItem, TCalculation> : DocumentItemBaseDialogContent<TItem, TCalculation>
    where TItem : DeliveryNoteItemDto
    where TCalculation : DeliveryNoteItemDto
{
    /// <summary>
    /// Component references captured during rendering, so the search handlers can call SetById on
    /// the matching autocomplete; they stay null until the first render has run, and each search
    /// handler tolerates that by awaiting a completed task instead.
    /// </summary>
    private SLabelAutoComplete<AccountingBookGroupDto>? AccountingBookGroupAutoComplete;
    private SLabelAutoComplete<CostCenterDto>? CostCenterAutoComplete;
    private SLabelAutoComplete<CostUnitDto>? CostUnitAutoComplete;
    private SLabelAutoComplete<ClerkDto>? ClerkAutoComplete;
    private SLabelAutoComplete<AnalyticDto>? AnalyticAutoComplete;
    [Inject] private IPosDialogService PosDialogService { get; set; } = null!;
    [Inject] private IVATRateProvider VATRateProvider { get; set; } = null!;
    [Inject] private IDocumentCalculationService<TCalculation> DocumentCalculationService { get; set; } = null!;
    [Inject] private ISDialogService DialogService { get; set; } = null!;
    [Inject] private IPricelistService PricelistService { get; set; } = null!;
    [Inject] private AutoMapper.IMapper Mapper { get; set; } = null!;
    [Inject] private CommonLocalizer CommonLoc { get; set; } = null!;
    [Inject] private ClientLocalizer Loc { get; set; } = null!;
    /// <summary>
    /// Source lists for the five lookup autocompletes; the Selected* properties search them by Id,
    /// so an item code missing from its list shows no selection even though the item still stores
    /// the code.
    /// </summary>
    [Parameter] public List<AccountingBookGroupDto> AccountingBookGroups { get; set; } = new();
    [Parameter] public List<CostCenterDto> CostCenters { get; set; } = new();
    [Parameter] public List<CostUnitDto> CostUnits { get; set; } = new();
    [Parameter] public List<ClerkDto> Clerks { get; set; } = new();
    [Parameter] public List<AnalyticDto> Analytics { get; set; } = new();
    /// <summary>
    /// Number of discount rows to render: 0 or less shows none, 1 to 3 show that many, and anything
    /// above 3 still shows three, because the render tree only checks for greater than 0, 1 and 2.
    /// </summary>
    [Parameter] public int DiscountCount { get; set; } = 1;
    /// <summary>
    /// Optional caption overrides for the three discount percentage fields; GetDiscountLabel uses
    /// one only when it is non-empty and otherwise falls back to the localized default caption.
    /// </summary>
    [Parameter] public string Discount1Text { get; set; } = string.Empty;
    [Parameter] public string Discount2Text { get; set; } = string.Empty;
    [Parameter] public string Discount3Text { get; set; } = string.Empty;

    /// <summary>
    /// Style block emitted as raw markup at the very end of BuildRenderTree; the class names the
    /// render tree assigns (container, left and right columns, textbox halves, labels, dropdowns)
    /// are defined here, so renaming a class needs a change in both places.
    /// </summary>
    private const string ComponentStyles = """
<style>
    .delivery-note-item-title {
        text-align: left;
        font: normal normal 600 14px/19px Open Sans;
        letter-spacing: 0px;
        color: #023444;
    }

    .delivery-note-item-margin-top {
        margin-top: 20px;
    }

    .delivery-note-item-container {
        height: 100%;
    }

    .delivery-note-item-left {
        height: 100%;
        width: 50%;
        float: left;
        padding: 5px;
    }

    .delivery-note-item-right {
        height: 100%;
        width: 50%;
        float: right;
        padding: 5px;
    }

    .delivery-note-item-textbox {
        padding-top: 10px !important;
    }

    .delivery-note-item-autocomplete-button {
        top: 10px;
        height: 30px;
        display: flex;
        align-items: center;
        justify-content: center;
    }

    .delivery-note-item-dropdown {
        padding-top: 10px !important;
    }

    .delivery-note-item-textbox-left {
        float: left;
        width: 49%;
    }

    .delivery-note-item-textbox-right {
        float: right;
        width: 49%;
    }

    .delivery-note-item-label {
        top: 4px !important;
    }

    .delivery-note-item-dropdown-label {
        top: 145px !important;
    }

    .delivery-note-price-calculation {
        margin-top: 25px;
    }

    .delivery-note-item-dropdown-label-vat {
        top: 5px !important;
    }
</style>
""";

    /// <summary>
    /// Builds the whole form by hand, so each sequence number must stay fixed for its source
    /// position: Blazor diffs frames by these numbers, and the conditional discount blocks, the
    /// price segment dropdown and the error spans each use their own number ranges, so showing or
    /// hiding them does not shift the numbers of later frames.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Limits used both as input bounds for the discount fields and as thresholds for the error
        // messages at the end, so changing them here moves both together.
        int maxDiscountPercent = 100;
        int maxItemPrice = 10000000;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "delivery-note-item-container");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "delivery-note-item-left");

        builder.OpenElement(4, "div");
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "delivery-note-item-title");
        builder.AddContent(7, Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoItem());
        builder.CloseElement();

        // The item code box is always disabled regardless of IsReadOnly, so the code can be
        // displayed but never edited from this form.
        builder.OpenComponent<SLabelTextBox>(9);
        builder.AddComponentParameter(10, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(11, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(12, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoId());
        builder.AddComponentParameter(13, "Enabled", false);
        builder.AddComponentParameter(14, "Value", ItemToEdit.ItemCode);
        builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ItemToEdit.ItemCode = value));
        builder.CloseComponent();

        builder.OpenComponent<SLabelTextBox>(17);
        builder.AddComponentParameter(18, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(19, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(20, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoName1());
        builder.AddComponentParameter(21, "ReadOnly", IsReadOnly);
        builder.AddComponentParameter(22, "Value", ItemToEdit.Name);
        builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ItemToEdit.Name = value));
        builder.CloseComponent();

        builder.OpenComponent<SLabelTextBox>(25);
        builder.AddComponentParameter(26, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(27, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(28, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoName2());
        builder.AddComponentParameter(29, "ReadOnly", IsReadOnly);
        builder.AddComponentParameter(30, "Value", ItemToEdit.Name2);
        builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ItemToEdit.Name2 = value));
        builder.CloseComponent();

        builder.OpenComponent<SLabelTextBox>(33);
        builder.AddComponentParameter(34, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(35, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(36, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoUnit());
        builder.AddComponentParameter(37, "ReadOnly", IsReadOnly);
        builder.AddComponentParameter(38, "Value", ItemToEdit.MeasurementUnit);
        builder.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ItemToEdit.MeasurementUnit = value));
        builder.CloseComponent();

        builder.OpenComponent<SLabelTextBox>(41);
        builder.AddComponentParameter(42, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(43, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(44, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoSeries());
        builder.AddComponentParameter(45, "ReadOnly", IsReadOnly);
        builder.AddComponentParameter(46, "Value", ItemToEdit.Series);
        builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ItemToEdit.Series = value));
        builder.CloseComponent();

        // Quantity goes through OnQuantityChanged, defined in the base class, while the conversion
        // value is written straight into the item without a recalculation.
        builder.OpenElement(49, "div");
        builder.OpenComponent<SLabelNumericKeyPadInput>(50);
        builder.AddComponentParameter(51, "Value", ItemToEdit.Quantity);
        builder.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, OnQuantityChanged));
        builder.AddComponentParameter(53, "Class", "delivery-note-item-textbox delivery-note-item-textbox-left");
        builder.AddComponentParameter(54, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(55, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoQuantity());
        builder.AddComponentParameter(56, "ReadOnly", IsReadOnly);
        builder.CloseComponent();

        builder.OpenComponent<SLabelNumericKeyPadInput>(58);
        builder.AddComponentParameter(59, "Class", "delivery-note-item-textbox delivery-note-item-textbox-right");
        builder.AddComponentParameter(60, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(61, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoQuantityConversion());
        builder.AddComponentParameter(62, "ReadOnly", IsReadOnly);
        builder.AddComponentParameter(63, "Value", ItemToEdit.QuantityConversion);
        builder.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => ItemToEdit.QuantityConversion = value));
        builder.CloseComponent();
        builder.CloseElement();

        // Discount row 1: the percentage is the editable input, limited to 0 to 100 with the
        // configured number of decimals, falling back to 2 when ParameterLoader, CommonParameters
        // or the setting is null. The amount beside it has input disabled but keeps a change
        // handler that converts an amount back to a percentage.
        if (DiscountCount > 0)
        {
            builder.OpenElement(65, "div");
            builder.OpenComponent<SLabelNumericKeyPadInput>(66);
            builder.AddComponentParameter(67, "Value", ItemToEdit.DiscountPercent);
            builder.AddComponentParameter(68, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => OnDiscountChanged(value, 1)));
            builder.AddComponentParameter(69, "Class", "delivery-note-item-textbox delivery-note-item-textbox-left");
            builder.AddComponentParameter(70, "LabelClass", "delivery-note-item-label");
            builder.AddComponentParameter(71, "Label", GetDiscountLabel(1));
            builder.AddComponentParameter(72, "NumberOfDecimals", ParameterLoader?.CommonParameters?.NumberOfDiscountDecimals ?? 2);
            builder.AddComponentParameter(73, "MinValue", (decimal?)0m);
            builder.AddComponentParameter(74, "MaxValue", (decimal?)maxDiscountPercent);
            builder.AddComponentParameter(75, "ReadOnly", IsReadOnly);
            builder.CloseComponent();

            builder.OpenComponent<SLabelNumericKeyPadInput>(77);
            builder.AddComponentParameter(78, "Value", ItemToEdit.DiscountInAmount);
            builder.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => OnDiscountInAmountChanged(value, 1)));
            builder.AddComponentParameter(80, "Class", "delivery-note-item-textbox delivery-note-item-textbox-right");
            builder.AddComponentParameter(81, "LabelClass", "delivery-note-item-label");
            builder.AddComponentParameter(82, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoDiscountAmount());
            builder.AddComponentParameter(83, "InputEnabled", false);
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Discount row 2, rendered only when DiscountCount is at least 2; it mirrors row 1 but
        // reads and writes the second percentage and amount fields and passes discount number 2 to
        // the shared handlers.
        if (DiscountCount > 1)
        {
            builder.OpenElement(84, "div");
            builder.OpenComponent<SLabelNumericKeyPadInput>(85);
            builder.AddComponentParameter(86, "Value", ItemToEdit.DiscountPercent2);
            builder.AddComponentParameter(87, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => OnDiscountChanged(value, 2)));
            builder.AddComponentParameter(88, "Class", "delivery-note-item-textbox delivery-note-item-textbox-left");
            builder.AddComponentParameter(89, "LabelClass", "delivery-note-item-label");
            builder.AddComponentParameter(90, "Label", GetDiscountLabel(2));
            builder.AddComponentParameter(91, "NumberOfDecimals", ParameterLoader?.CommonParameters?.NumberOfDiscountDecimals ?? 2);
            builder.AddComponentParameter(92, "MinValue", (decimal?)0m);
            builder.AddComponentParameter(93, "MaxValue", (decimal?)maxDiscountPercent);
            builder.AddComponentParameter(94, "ReadOnly", IsReadOnly);
            builder.CloseComponent();

            builder.OpenComponent<SLabelNumericKeyPadInput>(96);
            builder.AddComponentParameter(97, "Value", ItemToEdit.DiscountInAmount2);
            builder.AddComponentParameter(98, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => OnDiscountInAmountChanged(value, 2)));
            builder.AddComponentParameter(99, "Class", "delivery-note-item-textbox delivery-note-item-textbox-right");
            builder.AddComponentParameter(100, "LabelClass", "delivery-note-item-label");
            builder.AddComponentParameter(101, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoDiscountAmount());
            builder.AddComponentParameter(102, "InputEnabled", false);
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Discount row 3, rendered only when DiscountCount is at least 3; it uses discount number
        // 3, which is the highest number the Get/Set discount helpers accept without throwing.
        if (DiscountCount > 2)
        {
            builder.OpenElement(103, "div");
            builder.OpenComponent<SLabelNumericKeyPadInput>(104);
            builder.AddComponentParameter(105, "Value", ItemToEdit.DiscountPercent3);
            builder.AddComponentParameter(106, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => OnDiscountChanged(value, 3)));
            builder.AddComponentParameter(107, "Class", "delivery-note-item-textbox delivery-note-item-textbox-left");
            builder.AddComponentParameter(108, "LabelClass", "delivery-note-item-label");
            builder.AddComponentParameter(109, "Label", GetDiscountLabel(3));
            builder.AddComponentParameter(110, "NumberOfDecimals", ParameterLoader?.CommonParameters?.NumberOfDiscountDecimals ?? 2);
            builder.AddComponentParameter(111, "MinValue", (decimal?)0m);
            builder.AddComponentParameter(112, "MaxValue", (decimal?)maxDiscountPercent);
            builder.AddComponentParameter(113, "ReadOnly", IsReadOnly);
            builder.CloseComponent();

            builder.OpenComponent<SLabelNumericKeyPadInput>(115);
            builder.AddComponentParameter(116, "Value", ItemToEdit.DiscountInAmount3);
            builder.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => OnDiscountInAmountChanged(value, 3)));
            builder.AddComponentParameter(118, "Class", "delivery-note-item-textbox delivery-note-item-textbox-right");
            builder.AddComponentParameter(119, "LabelClass", "delivery-note-item-label");
            builder.AddComponentParameter(120, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoDiscountAmount());
            builder.AddComponentParameter(121, "InputEnabled", false);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(122, "div");
        builder.OpenComponent<SLabelNumericKeyPadInput>(123);
        builder.AddComponentParameter(124, "Value", ItemToEdit.PriceWithoutVAT);
        builder.AddComponentParameter(125, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, OnPriceWithoutVATChanged));
        builder.AddComponentParameter(126, "Class", "delivery-note-item-textbox delivery-note-item-textbox-left");
        builder.AddComponentParameter(127, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(128, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoPrice());
        // Only one price field is editable at a time. The non-VAT price is enabled when VAT-based
        // calculation is off, and the VAT price when it is on. Both are disabled when IsReadOnly
        // is set.
        builder.AddComponentParameter(129, "InputEnabled", !IsReadOnly && !PriceCalculationWithVAT);
        builder.CloseComponent();

        // Gross price input; editing it sets ItemPrice and recalculates from the VAT-inclusive
        // side, while the net price input above recalculates from the net side.
        builder.OpenComponent<SLabelNumericKeyPadInput>(131);
        builder.AddComponentParameter(132, "Value", ItemToEdit.Price);
        builder.AddComponentParameter(133, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, OnPriceChanged));
        builder.AddComponentParameter(134, "Class", "delivery-note-item-textbox delivery-note-item-textbox-right");
        builder.AddComponentParameter(135, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(136, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoPriceVAT());
        builder.AddComponentParameter(137, "InputEnabled", !IsReadOnly && PriceCalculationWithVAT);
        builder.CloseComponent();
        builder.CloseElement();

        // The price segment picker appears only when item price selection is allowed, segments
        // exist and the price is editable, so its Enabled flag is always true once it renders.
        // Picking a segment stores it first and then awaits ResetPrices with the new segment id.
        if (AllowItemPriceSelection && HasPriceSegments && IsPriceEditable)
        {
            builder.OpenComponent<SLabelDropdownList<IdTextModel<string>, string>>(138);
            builder.AddComponentParameter(139, "Label", Loc.GetItemsSelectedPrice());
            builder.AddComponentParameter(140, "Class", "delivery-note-item-dropdown");
            builder.AddComponentParameter(141, "LabelClass", "delivery-note-item-dropdown-label");
            builder.AddComponentParameter(142, "Enabled", IsPriceEditable);
            builder.AddComponentParameter(143, "Data", PriceSegmentList);
            builder.AddComponentParameter(144, "ValueField", "Id");
            builder.AddComponentParameter(145, "TextField", "Text");
            builder.AddComponentParameter(146, "Value", SelectedSegment);
            builder.AddComponentParameter(147, "ValueChanged", EventCallback.Factory.Create<string>(this, async val =>
            {
                SelectedSegment = val;
                await ResetPrices(val);
            }));
            builder.AddComponentParameter(148, "ReadOnly", IsReadOnly);
            builder.CloseComponent();
        }

        // Line values with and without VAT are display-only; their ValueChanged handlers are
        // wired, but with input disabled the values normally come from the calculation service
        // rather than from typing.
        builder.OpenElement(149, "div");
        builder.OpenComponent<SLabelNumericKeyPadInput>(150);
        builder.AddComponentParameter(151, "Class", "delivery-note-item-textbox delivery-note-item-textbox-left");
        builder.AddComponentParameter(152, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(153, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoValue());
        builder.AddComponentParameter(154, "InputEnabled", false);
        builder.AddComponentParameter(155, "Value", ItemToEdit.ValueWithoutVAT);
        builder.AddComponentParameter(156, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => ItemToEdit.ValueWithoutVAT = value));
        builder.CloseComponent();

        builder.OpenComponent<SLabelNumericKeyPadInput>(158);
        builder.AddComponentParameter(159, "Class", "delivery-note-item-textbox delivery-note-item-textbox-right");
        builder.AddComponentParameter(160, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(161, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoValueVAT());
        builder.AddComponentParameter(162, "InputEnabled", false);
        builder.AddComponentParameter(163, "Value", ItemToEdit.Value);
        builder.AddComponentParameter(164, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => ItemToEdit.Value = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(166, "div");
        builder.AddAttribute(167, "class", "delivery-note-item-margin-top");
        builder.OpenElement(168, "span");
        builder.AddAttribute(169, "class", "delivery-note-item-title");
        builder.AddContent(170, Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoVAT());
        builder.CloseElement();

        builder.OpenComponent<SLabelTextBox>(172);
        builder.AddComponentParameter(173, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(174, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(175, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoSettlement());
        builder.AddComponentParameter(176, "ReadOnly", IsReadOnly);
        builder.AddComponentParameter(177, "Value", ItemToEdit.Settlement);
        builder.AddComponentParameter(178, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ItemToEdit.Settlement = value));
        builder.CloseComponent();

        // The VAT dropdown lists FilteredVATRates, which OnInitializedAsync has already trimmed,
        // and uses Id for both value and text, so users pick by rate id; the percentage shows in
        // the read-only box below, which has no change handler.
        builder.OpenComponent<SLabelDropdownList<VatItemDto, string>>(180);
        builder.AddComponentParameter(181, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoVATID());
        builder.AddComponentParameter(182, "Value", ItemToEdit.VATRateId);
        builder.AddComponentParameter(183, "Class", "delivery-note-item-dropdown");
        builder.AddComponentParameter(184, "LabelClass", "delivery-note-item-dropdown-label-vat");
        builder.AddComponentParameter(185, "Enabled", IsPriceEditable);
        builder.AddComponentParameter(186, "Data", FilteredVATRates);
        builder.AddComponentParameter(187, "ValueField", "Id");
        builder.AddComponentParameter(188, "TextField", "Id");
        builder.AddComponentParameter(189, "ValueChanged", EventCallback.Factory.Create<string>(this, async id => await OnVATRateChanged(id)));
        builder.AddComponentParameter(190, "ReadOnly", IsReadOnly);
        builder.CloseComponent();

        builder.OpenComponent<SLabelTextBox>(192);
        builder.AddComponentParameter(193, "Value", ItemToEdit.VATRateString);
        builder.AddComponentParameter(194, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(195, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(196, "Label", Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoVATPercentage());
        builder.AddComponentParameter(197, "ReadOnly", true);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(199, "div");
        builder.AddAttribute(200, "class", "delivery-note-item-right");

        builder.OpenElement(201, "div");
        builder.OpenElement(202, "span");
        builder.AddAttribute(203, "class", "delivery-note-item-title");
        builder.AddContent(204, Loc.GetDeliveryNotesDeliveryNoteExtendedItemInfoAnalytics());
        builder.CloseElement();

        // Each lookup autocomplete follows the same pattern: SelectedValue is looked up from the
        // stored id, a selection stores the chosen id, the search button opens a code table
        // dialog, and the key includes the current id. When the id changes, for instance from
        // "AccountingBookGroup:" to "AccountingBookGroup:A1", Blazor drops the old instance and
        // builds a new one with the new selection.
        builder.OpenComponent<SLabelAutoComplete<AccountingBookGroupDto>>(206);
        builder.AddComponentParameter(207, "IdField", "Id");
        builder.AddComponentParameter(208, "SelectedValue", SelectedAccountingBookGroup);
        builder.AddComponentParameter(209, "SelectedValueChanged", EventCallback.Factory.Create<AccountingBookGroupDto>(this, OnAccountingBookGroupChanged));
        builder.AddComponentParameter(210, "Label", Loc.GetDeliveryNotesDeliveryNoteBookGroup());
        builder.AddComponentParameter(211, "Data", AccountingBookGroups);
        builder.AddComponentParameter(212, "DisplayText", (Func<AccountingBookGroupDto, string>)AccountingBookGroupText);
        builder.AddComponentParameter(213, "Filterable", true);
        builder.AddComponentParameter(214, "ValueField", "IdName");
        builder.AddComponentParameter(215, "DisplayField", "IdName");
        builder.AddComponentParameter(216, "OnSearchClicked", EventCallback.Factory.Create(this, OnAccountingBookGroupSearch));
        builder.AddComponentParameter(217, "ButtonClass", "delivery-note-item-autocomplete-button");
        builder.AddComponentParameter(218, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(219, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(220, "ReadOnly", IsReadOnly);
        builder.SetKey(GetRefreshKey("AccountingBookGroup", ItemToEdit.AccountingBookGroup));
        // Stores the live instance so OnAccountingBookGroupSearch can call SetById after a dialog
        // pick; the same capture is repeated for the other four lookups.
        builder.AddComponentReferenceCapture(221, component => AccountingBookGroupAutoComplete = (SLabelAutoComplete<AccountingBookGroupDto>)component);
        builder.CloseComponent();

        builder.OpenComponent<SLabelAutoComplete<CostCenterDto>>(223);
        builder.AddComponentParameter(224, "IdField", "Id");
        builder.AddComponentParameter(225, "SelectedValue", SelectedCostCenter);
        builder.AddComponentParameter(226, "SelectedValueChanged", EventCallback.Factory.Create<CostCenterDto>(this, OnCostCenterChanged));
        builder.AddComponentParameter(227, "Label", Loc.GetDeliveryNotesDeliveryNoteCostCenter());
        builder.AddComponentParameter(228, "Data", CostCenters);
        builder.AddComponentParameter(229, "DisplayText", (Func<CostCenterDto, string>)CostCenterText);
        builder.AddComponentParameter(230, "Filterable", true);
        builder.AddComponentParameter(231, "ValueField", "IdName");
        builder.AddComponentParameter(232, "DisplayField", "IdName");
        builder.AddComponentParameter(233, "OnSearchClicked", EventCallback.Factory.Create(this, OnCostCenterSearch));
        builder.AddComponentParameter(234, "ButtonClass", "delivery-note-item-autocomplete-button");
        builder.AddComponentParameter(235, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(236, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(237, "ReadOnly", IsReadOnly);
        builder.SetKey(GetRefreshKey("CostCenter", ItemToEdit.CostCenter));
        builder.AddComponentReferenceCapture(238, component => CostCenterAutoComplete = (SLabelAutoComplete<CostCenterDto>)component);
        builder.CloseComponent();

        builder.OpenComponent<SLabelAutoComplete<CostUnitDto>>(240);
        builder.AddComponentParameter(241, "IdField", "Id");
        builder.AddComponentParameter(242, "SelectedValue", SelectedCostUnit);
        builder.AddComponentParameter(243, "SelectedValueChanged", EventCallback.Factory.Create<CostUnitDto>(this, OnCostUnitChanged));
        builder.AddComponentParameter(244, "Label", Loc.GetDeliveryNotesDeliveryNoteCostUnit());
        builder.AddComponentParameter(245, "Data", CostUnits);
        builder.AddComponentParameter(246, "DisplayText", (Func<CostUnitDto, string>)CostUnitText);
        builder.AddComponentParameter(247, "Filterable", true);
        builder.AddComponentParameter(248, "ValueField", "IdName");
        builder.AddComponentParameter(249, "DisplayField", "IdName");
        builder.AddComponentParameter(250, "OnSearchClicked", EventCallback.Factory.Create(this, OnCostUnitSearch));
        builder.AddComponentParameter(251, "ButtonClass", "delivery-note-item-autocomplete-button");
        builder.AddComponentParameter(252, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(253, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(254, "ReadOnly", IsReadOnly);
        builder.SetKey(GetRefreshKey("CostUnit", ItemToEdit.CostUnit));
        builder.AddComponentReferenceCapture(255, component => CostUnitAutoComplete = (SLabelAutoComplete<CostUnitDto>)component);
        builder.CloseComponent();

        builder.OpenComponent<SLabelAutoComplete<ClerkDto>>(257);
        builder.AddComponentParameter(258, "IdField", "Id");
        builder.AddComponentParameter(259, "SelectedValue", SelectedClerk);
        builder.AddComponentParameter(260, "SelectedValueChanged", EventCallback.Factory.Create<ClerkDto>(this, OnClerkChanged));
        builder.AddComponentParameter(261, "Label", Loc.GetDeliveryNotesDeliveryNoteClerk());
        builder.AddComponentParameter(262, "Data", Clerks);
        builder.AddComponentParameter(263, "DisplayText", (Func<ClerkDto, string>)ClerkText);
        builder.AddComponentParameter(264, "Filterable", true);
        builder.AddComponentParameter(265, "ValueField", "IdName");
        builder.AddComponentParameter(266, "DisplayField", "IdName");
        builder.AddComponentParameter(267, "OnSearchClicked", EventCallback.Factory.Create(this, OnClerkSearch));
        builder.AddComponentParameter(268, "ButtonClass", "delivery-note-item-autocomplete-button");
        builder.AddComponentParameter(269, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(270, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(271, "ReadOnly", IsReadOnly);
        builder.SetKey(GetRefreshKey("Clerk", ItemToEdit.Clerk));
        builder.AddComponentReferenceCapture(272, component => ClerkAutoComplete = (SLabelAutoComplete<ClerkDto>)component);
        builder.CloseComponent();

        // Work order is a plain text box limited to 20 characters; a null value from the box is
        // stored as an empty string by OnWorkOrderChanged.
        builder.OpenComponent<SLabelTextBox>(274);
        builder.AddComponentParameter(275, "Value", ItemToEdit.WorkOrder);
        builder.AddComponentParameter(276, "ValueChanged", EventCallback.Factory.Create<string>(this, OnWorkOrderChanged));
        builder.AddComponentParameter(277, "Label", Loc.GetDeliveryNotesDeliveryNoteWorkOrder());
        builder.AddComponentParameter(278, "MaxLength", 20);
        builder.AddComponentParameter(279, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(280, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(281, "ReadOnly", IsReadOnly);
        builder.CloseComponent();

        builder.OpenComponent<SLabelAutoComplete<AnalyticDto>>(283);
        builder.AddComponentParameter(284, "IdField", "Id");
        builder.AddComponentParameter(285, "SelectedValue", SelectedAnalytic);
        builder.AddComponentParameter(286, "SelectedValueChanged", EventCallback.Factory.Create<AnalyticDto>(this, OnAnalyticChanged));
        builder.AddComponentParameter(287, "Label", Loc.GetDeliveryNotesDeliveryNoteAnalytics());
        builder.AddComponentParameter(288, "Data", Analytics);
        builder.AddComponentParameter(289, "DisplayText", (Func<AnalyticDto, string>)AnalyticText);
        builder.AddComponentParameter(290, "Filterable", true);
        builder.AddComponentParameter(291, "ValueField", "IdName");
        builder.AddComponentParameter(292, "DisplayField", "IdName");
        builder.AddComponentParameter(293, "OnSearchClicked", EventCallback.Factory.Create(this, OnAnalyticSearch));
        builder.AddComponentParameter(294, "ButtonClass", "delivery-note-item-autocomplete-button");
        builder.AddComponentParameter(295, "Class", "delivery-note-item-textbox");
        builder.AddComponentParameter(296, "LabelClass", "delivery-note-item-label");
        builder.AddComponentParameter(297, "ReadOnly", IsReadOnly);
        builder.SetKey(GetRefreshKey("Analytic", ItemToEdit.Analytic));
        builder.AddComponentReferenceCapture(298, component => AnalyticAutoComplete = (SLabelAutoComplete<AnalyticDto>)component);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(300, "div");
        builder.AddAttribute(301, "class", "delivery-note-price-calculation");

        // Human-readable summaries of how the discount and the price were derived for the current
        // item, produced by base-class helpers and refreshed on every render.
        builder.OpenElement(302, "p");
        builder.AddContent(303, Loc.GetItemsDiscountCalculation());
        builder.AddContent(304, ": ");
        builder.AddContent(305, ItemDiscountCalculationDescriptionCalc(ItemToEdit));
        builder.CloseElement();

        builder.OpenElement(307, "p");
        builder.AddContent(308, Loc.GetItemsPriceCalculation());
        builder.AddContent(309, ": ");
        builder.AddContent(310, ItemPriceCalculationDescriptionCalc(ItemToEdit));
        builder.CloseElement();

        builder.OpenElement(312, "p");
        builder.OpenComponent<SWhiteButton>(313);
        builder.AddComponentParameter(314, "Enabled", IsPriceEditable);
        // Reset passes segment id "0" to ResetPrices, unlike the segment dropdown, which passes
        // the id the user picked.
        builder.AddComponentParameter(315, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await ResetPrices("0")));
        builder.AddAttribute(316, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(317, Loc.GetItemsReset())));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Error messages are shown only when the base class sets Error. Only the first discount
        // percentage is checked, and the low and high cases are exclusive; a null percentage or
        // price compares false against the limits, so it produces no message.
        if (Error)
        {
            if (ItemToEdit.DiscountPercent < 0)
            {
                builder.OpenElement(318, "span");
                builder.AddAttribute(319, "class", "Error");
                builder.AddContent(320, Loc.GetInvoicesDiscountTooLowError());
                builder.CloseElement();
            }
            else if (ItemToEdit.DiscountPercent > maxDiscountPercent)
            {
                builder.OpenElement(321, "span");
                builder.AddAttribute(322, "class", "Error");
                builder.AddContent(323, Loc.GetInvoicesDiscountError());
                builder.CloseElement();
            }

            if (ItemToEdit.ItemPrice > maxItemPrice)
            {
                builder.OpenElement(324, "span");
                builder.AddAttribute(325, "class", "Error");
                // The limit is formatted with two decimals using the current culture, so 10000000
                // appears as 10000000.00, or with a comma where the culture uses one.
                builder.AddContent(326, CommonLoc.GetCommonTextMaxValueError(maxItemPrice.ToString("0.00")));
                builder.CloseElement();
            }
        }

        // Styles go after every other frame and use the highest sequence number in the method,
        // keeping them clear of the conditional blocks above.
        builder.AddMarkupContent(327, ComponentStyles);
    }

    /// <summary>
    /// Each Selected* property returns the first list entry whose Id equals the code stored on the
    /// item, or null when the code is empty or not in the list; it is looked up again on every
    /// render, so replacing a list parameter updates the selection.
    /// </summary>
    private AccountingBookGroupDto? SelectedAccountingBookGroup =>
        AccountingBookGroups.FirstOrDefault(item => item.Id == ItemToEdit.AccountingBookGroup);

    private CostCenterDto? SelectedCostCenter =>
        CostCenters.FirstOrDefault(item => item.Id == ItemToEdit.CostCenter);

    private CostUnitDto? SelectedCostUnit =>
        CostUnits.FirstOrDefault(item => item.Id == ItemToEdit.CostUnit);

    private ClerkDto? SelectedClerk =>
        Clerks.FirstOrDefault(item => item.Id == ItemToEdit.Clerk);

    private AnalyticDto? SelectedAnalytic =>
        Analytics.FirstOrDefault(item => item.Id == ItemToEdit.Analytic);

    /// <summary>
    /// Display text callbacks for the autocompletes; each shows the combined IdName property, the
    /// same field configured as ValueField and DisplayField.
    /// </summary>
    private string AccountingBookGroupText(AccountingBookGroupDto dto) => dto.IdName;
    private string CostCenterText(CostCenterDto dto) => dto.IdName;
    private string CostUnitText(CostUnitDto dto) => dto.IdName;
    private string ClerkText(ClerkDto dto) => dto.IdName;
    private string AnalyticText(AnalyticDto dto) => dto.IdName;

    private string GetRefreshKey(string fieldName, string? value) => $"{fieldName}:{value ?? string.Empty}";

    /// <summary>
    /// Runs the base initialization first, so the filter acts on whatever FilteredVATRates holds
    /// afterwards. It then keeps only rates whose Id appears among the provider's VatItemId values;
    /// if the provider returns no rates, the dropdown ends up empty.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        var availableVATRateIds = (await VATRateProvider.GetVATRates())
            .Select(rate => rate.VatItemId)
            .ToHashSet();

        FilteredVATRates.RemoveAll(rate => !availableVATRateIds.Contains(rate.Id));
    }

    /// <summary>
    /// Clearing the autocomplete passes null, which is stored as an empty string, so these lookup
    /// codes on the item are set to empty rather than null by this form; the same holds for the
    /// handlers below.
    /// </summary>
    private void OnAccountingBookGroupChanged(AccountingBookGroupDto? dto)
    {
        ItemToEdit.AccountingBookGroup = dto?.Id ?? string.Empty;
    }

    private void OnCostCenterChanged(CostCenterDto? dto)
    {
        ItemToEdit.CostCenter = dto?.Id ?? string.Empty;
    }

    private void OnCostUnitChanged(CostUnitDto? dto)
    {
        ItemToEdit.CostUnit = dto?.Id ?? string.Empty;
    }

    private void OnClerkChanged(ClerkDto? dto)
    {
        ItemToEdit.Clerk = dto?.Id ?? string.Empty;
    }

    private void OnWorkOrderChanged(string workOrder)
    {
        ItemToEdit.WorkOrder = workOrder ?? string.Empty;
    }

    private void OnAnalyticChanged(AnalyticDto? dto)
    {
        ItemToEdit.Analytic = dto?.Id ?? string.Empty;
    }

    /// <summary>
    /// Opens the code table dialog and acts only when it reports ok. An ok with no result clears
    /// the stored code. An ok with a result stores its Id and tells the captured autocomplete to
    /// select it, skipping that step if no instance has been captured yet. The four search handlers
    /// below follow the same steps.
    /// </summary>
    private async Task OnAccountingBookGroupSearch()
    {
        var (ok, result) = await PosDialogService.GetCodeTableDialog<AccountingBookGroup, AccountingBookGroupDto>();
        if (ok)
        {
            ItemToEdit.AccountingBookGroup = result?.Id ?? string.Empty;
            if (result != null)
            {
                await (AccountingBookGroupAutoComplete?.SetById(result.Id) ?? Task.CompletedTask);
            }
        }
    }

    private async Task OnCostCenterSearch()
    {
        var (ok, result) = await PosDialogService.GetCodeTableDialog<CostCenter, CostCenterDto>();
        if (ok)
        {
            ItemToEdit.CostCenter = result?.Id ?? string.Empty;
            if (result != null)
            {
                await (CostCenterAutoComplete?.SetById(result.Id) ?? Task.CompletedTask);
            }
        }
    }

    private async Task OnCostUnitSearch()
    {
        var (ok, result) = await PosDialogService.GetCodeTableDialog<CostUnit, CostUnitDto>();
        if (ok)
        {
            ItemToEdit.CostUnit = result?.Id ?? string.Empty;
            if (result != null)
            {
                await (CostUnitAutoComplete?.SetById(result.Id) ?? Task.CompletedTask);
            }
        }
    }

    private async Task OnClerkSearch()
    {
        var (ok, result) = await PosDialogService.GetCodeTableDialog<Clerk, ClerkDto>();
        if (ok)
        {
            ItemToEdit.Clerk = result?.Id ?? string.Empty;
            if (result != null)
            {
                await (ClerkAutoComplete?.SetById(result.Id) ?? Task.CompletedTask);
            }
        }
    }

    private async Task OnAnalyticSearch()
    {
        var (ok, result) = await PosDialogService.GetCodeTableDialog<Analytic, AnalyticDto>();
        if (ok)
        {
            ItemToEdit.Analytic = result?.Id ?? string.Empty;
            if (result != null)
            {
                await (AnalyticAutoComplete?.SetById(result.Id) ?? Task.CompletedTask);
            }
        }
    }

    /// <summary>
    /// A typed net price is stored in ItemPriceWithoutVAT, not in the displayed PriceWithoutVAT,
    /// and marked as manually entered; recalculating with false lets the calculation service derive
    /// the other figures from the net side.
    /// </summary>
    private void OnPriceWithoutVATChanged(decimal? value)
    {
        ItemToEdit.ItemPriceWithoutVAT = value;
        ItemToEdit.ItemPriceSource = (int)Common.DTOs.Document.Invoice.ItemPriceSourceEnum.ManuallyEntered;
        RecalculateItem(false);
    }

    /// <summary>
    /// Same as the net price handler, but the gross ItemPrice is stored and the recalculation
    /// starts from the VAT-inclusive side.
    /// </summary>
    private void OnPriceChanged(decimal? value)
    {
        ItemToEdit.ItemPrice = value;
        ItemToEdit.ItemPriceSource = (int)Common.DTOs.Document.Invoice.ItemPriceSourceEnum.ManuallyEntered;
        RecalculateItem(true);
    }

    /// <summary>
    /// Stores the percentage in the slot for discountNumber, marks the discount as manually entered
    /// and recalculates in the current VAT mode.
    /// </summary>
    private void OnDiscountChanged(decimal? value, int discountNumber)
    {
        SetDiscountPercent(discountNumber, value);
        ItemToEdit.ItemDiscountSource = (int)Common.DTOs.Document.Invoice.ItemPriceSourceEnum.ManuallyEntered;
        RecalculateItem(PriceCalculationWithVAT);
    }

    /// <summary>
    /// Converts an entered amount into the equivalent percentage of what is still discountable at
    /// that step. For example, with 200 discountable and an amount of 20, the percentage becomes 20
    /// / 200 * 100 = 10. A zero discountable value gives 0 instead of dividing by zero, and a null
    /// amount is kept as null while its percentage becomes 0.
    /// </summary>
    private void OnDiscountInAmountChanged(decimal? value, int discountNumber)
    {
        SetDiscountInAmount(discountNumber, value);

        var discountableValue = GetDiscountableValue(discountNumber);
        SetDiscountPercent(discountNumber, discountableValue == 0 ? 0 : (value ?? 0) / discountableValue * 100);
        ItemToEdit.ItemDiscountSource = (int)Common.DTOs.Document.Invoice.ItemPriceSourceEnum.ManuallyEntered;
        RecalculateItem(PriceCalculationWithVAT);
    }

    /// <summary>
    /// Returns the value that discount number N applies to. It starts from the line base value
    /// (gross or net, per VAT mode) rounded to 2 decimals, applies each earlier discount to the
    /// base minus the total return fee, and rounds after each step. Example: base 100, return fee
    /// 0.5 x quantity 4 = 2, first discount 10%: 98 x 0.10 = 9.8, base becomes 90.2, so discount 2
    /// applies to 90.2 - 2 = 88.2.
    /// </summary>
    private decimal GetDiscountableValue(int discountNumber)
    {
        decimal currentBaseValue = Math.Round(PriceCalculationWithVAT ? ItemToEdit.BaseValue ?? 0 : ItemToEdit.BaseValueWithoutVAT ?? 0, 2, MidpointRounding.AwayFromZero);
        // The return fee is multiplied by quantity and kept out of every discount; a null fee or
        // quantity counts as 0, which makes the fee total 0.
        decimal currentReturnFee = (ItemToEdit.ReturnFee ?? 0) * (ItemToEdit.Quantity ?? 0);

        for (int discount = 1; discount < discountNumber; discount++)
        {
            // A null earlier percentage counts as 0 and leaves the running base unchanged.
            decimal discountInAmount = (currentBaseValue - currentReturnFee) * ((GetDiscountPercent(discount) ?? 0) / 100);
            currentBaseValue = Math.Round(currentBaseValue - discountInAmount, 2, MidpointRounding.AwayFromZero);
        }

        return currentBaseValue - currentReturnFee;
    }

    /// <summary>
    /// Maps discount numbers 1 to 3 onto the item's three percentage fields; any other number
    /// throws, and so does the matching setter below.
    /// </summary>
    private decimal? GetDiscountPercent(int discountNumber) => discountNumber switch
    {
        1 => ItemToEdit.DiscountPercent,
        2 => ItemToEdit.DiscountPercent2,
        3 => ItemToEdit.DiscountPercent3,
        _ => throw new ArgumentOutOfRangeException(nameof(discountNumber))
    };

    /// <summary>
    /// Writes the percentage slot chosen by discountNumber; numbers outside 1 to 3 throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    private void SetDiscountPercent(int discountNumber, decimal? value)
    {
        switch (discountNumber)
        {
            case 1:
                ItemToEdit.DiscountPercent = value;
                break;
            case 2:
                ItemToEdit.DiscountPercent2 = value;
                break;
            case 3:
                ItemToEdit.DiscountPercent3 = value;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(discountNumber));
        }
    }

    /// <summary>
    /// Amount counterpart of SetDiscountPercent, with the same 1 to 3 range and the same exception
    /// for other numbers.
    /// </summary>
    private void SetDiscountInAmount(int discountNumber, decimal? value)
    {
        switch (discountNumber)
        {
            case 1:
                ItemToEdit.DiscountInAmount = value;
                break;
            case 2:
                ItemToEdit.DiscountInAmount2 = value;
                break;
            case 3:
                ItemToEdit.DiscountInAmount3 = value;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(discountNumber));
        }
    }

    /// <summary>
    /// The guarded arms come first, so a non-empty custom caption wins and an empty or null one
    /// falls through to the localized default for the same number; numbers outside 1 to 3 throw.
    /// </summary>
    private string GetDiscountLabel(int discountNumber) => discountNumber switch
    {
        1 when !string.IsNullOrEmpty(Discount1Text) => Discount1Text,
        2 when !string.IsNullOrEmpty(Discount2Text) => Discount2Text,
        3 when !string.IsNullOrEmpty(Discount3Text) => Discount3Text,
        1 => Loc.GetInvoicesDiscountPercentage1(),
        2 => Loc.GetInvoicesDiscountPercentage2(),
        3 => Loc.GetInvoicesDiscountPercentage3(),
        _ => throw new ArgumentOutOfRangeException(nameof(discountNumber))
    };

    /// <summary>
    /// Stores the new rate id, then looks up that rate as of the current local time and copies its
    /// Rate onto the item, or null when the lookup returns nothing. After recalculating in the
    /// current VAT mode, it requests a re-render through InvokeAsync.
    /// </summary>
    protected override async Task OnVATRateChanged(string id)
    {
        ItemToEdit.VATRateId = id;

        // The item reference is taken before the await, so the looked-up rate is written to the
        // item that was being edited when the change began.
        var item = ItemToEdit;
        var response = await VATRateProvider.GetVATRate(id, DateTime.Now);
        item.VATRate = response?.Rate;

        RecalculateItem(PriceCalculationWithVAT);
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Recalculates only when the edited item is also of type TCalculation, since the service is
    /// typed on that parameter; otherwise nothing is recalculated. A missing ParameterLoader sends
    /// compound item mode 0.
    /// </summary>
    private void RecalculateItem(bool calculateFromVAT)
    {
        if (ItemToEdit is TCalculation calculationItem)
        {
            DocumentCalculationService.CalculateDocumentItem(calculationItem, calculateFromVAT, ParameterLoader?.CompoundItemMode ?? 0);
        }
    }
}
