/*
 * Renders the editing form for one document line as a three-column Telerik grid: quantity, VAT
 * rate, net and gross price, an optional price-segment choice, computed values, a discount block
 * whose shape depends on DiscountCount and the item's runtime type, a transaction-type or margin
 * row, a description, mobile-only serial and batch fields, two calculation summaries and a reset
 * button. Inputs either route edits into handlers such as OnQuantityChanged, OnDiscountChanged,
 * OnVATRateChanged and ResetPrices, or write straight into ItemToEdit, and the next render reads
 * the values back from ItemToEdit. Captured control references feed OnEnterKeyDown. After the grid
 * come validation messages gated by Error and a style block whose layout height depends on
 * HasTransactionTypeRow and HasDiscountRow.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Presentation.Client.Model.DeliveryNote;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public partial class DocumentItemDialogContent<TItem, TCalculation> : DocumentItemBaseDialogContent<TItem, TCalculation>
        where TItem : DocumentItemDto
        where TCalculation : DocumentItemDto
    {
        /// <summary>
        /// Builds the whole dialog on every render. Each Open/Add call carries a sequence number
        /// that Blazor's diff uses to pair frames between renders, so the numbers must stay fixed
        /// per call site and unique within the method. The branches below use disjoint ranges, so
        /// switching DiscountCount or item type replaces only the affected cells. Renumbering, or
        /// reusing a number across branches, would make the diff rebuild components and lose their
        /// internal state.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The outer grid. ColumnSpacing adds a 10px gap, and the document-item-layout class
            // links it to the style block at the end, which sets its height.
            __builder.OpenComponent<TelerikGridLayout>(0);
            __builder.AddComponentParameter(1, "ColumnSpacing", "10px");
            __builder.AddComponentParameter(2, "Class", "document-item-layout");
            // Three columns: two 250px content columns with a 30px spacer between them. Items are
            // placed only in column 1 or 3, or span all three with ColumnSpan 3, so the middle
            // column stays empty and acts as a gutter.
            __builder.AddAttribute(3, "GridLayoutColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridLayoutColumn>(4);
                columns.AddComponentParameter(5, "Width", "250px");
                columns.CloseComponent();
                columns.OpenComponent<GridLayoutColumn>(6);
                columns.AddComponentParameter(7, "Width", "30px");
                columns.CloseComponent();
                columns.OpenComponent<GridLayoutColumn>(8);
                columns.AddComponentParameter(9, "Width", "250px");
                columns.CloseComponent();
            }));
            // All cells are declared inside this one fragment. Row and Column are set on each
            // item, so the order of declaration does not decide placement. Rows 1 to 8 are fixed,
            // and the rows after them are computed from CalculationRowIndex.
            __builder.AddAttribute(10, "GridLayoutItems", (RenderFragment)(items =>
            {
                items.OpenComponent<GridLayoutItem>(11);
                // Row and Column are 1-based positions, so column 3 is the right-hand content
                // column after the spacer.
                items.AddComponentParameter(12, "Row", 1);
                items.AddComponentParameter(13, "Column", 1);
                items.AddAttribute(14, "ChildContent", (RenderFragment)(content =>
                {
                    // Quantity input. Editing and the keypad are both off for items whose Type is
                    // "V", or when WorkOrderAllow is false. A null Item makes Item?.Type null,
                    // which is not equal to "V", so the input is enabled whenever WorkOrderAllow
                    // is true.
                    content.OpenComponent<SLabelNumericKeyPadInput>(15);
                    content.AddComponentParameter(16, "Label", Loc.GetInvoicesQuantity());
                    // Shows whatever ItemToEdit.Quantity holds at render time. Nothing here writes
                    // Quantity directly, so a new number stays on the item only through what
                    // OnQuantityChanged does with it.
                    content.AddComponentParameter(17, "Value", ItemToEdit.Quantity);
                    content.AddComponentParameter(18, "InputEnabled", (Item?.Type != "V") && WorkOrderAllow);
                    content.AddComponentParameter(19, "KeyPadIsVisible", (Item?.Type != "V") && WorkOrderAllow);
                    // Decimal places come from the common parameters and fall back to 2 when
                    // ParameterLoader or its CommonParameters is null.
                    content.AddComponentParameter(20, "NumberOfDecimals", ParameterLoader?.CommonParameters?.QuantityNumberOfDecimals ?? 2);
                    // Both OnValueHasChanged and ValueChanged end in OnQuantityChanged.
                    // ValueChanged turns a cleared input into 0 through GetValueOrDefault, so a
                    // null quantity reaches the handler as 0. OnValueHasChanged passes the
                    // nullable value through as it is.
                    content.AddComponentParameter(21, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, new Func<decimal?, Task>(OnQuantityChanged)));
                    // Enter passes the captured quantity control to OnEnterKeyDown. The capture
                    // below sets that reference only after the component has rendered, so it is
                    // null until the first render completes.
                    content.AddComponentParameter(22, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlQuantity)));
                    content.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, async (decimal? value) => await OnQuantityChanged(value.GetValueOrDefault())));
                    // Quantity gets a delay setting of 500, while every discount input below gets
                    // 0.
                    content.AddComponentParameter(24, "DebouceDelay", 500);
                    // The m suffix makes the boxed value a decimal. A plain integer literal this
                    // large would box as long and would not match a decimal parameter.
                    content.AddComponentParameter(25, "Max", (decimal?)10000000000m);
                    // IsReadOnly is passed alongside InputEnabled, so a field's editability
                    // depends on both. The VAT list and the description take no ReadOnly setting.
                    content.AddComponentParameter(26, "ReadOnly", IsReadOnly);
                    // Keeps CtrlQuantity pointing at the live input so OnEnterKeyDown can act on
                    // it.
                    content.AddComponentReferenceCapture(27, reference => CtrlQuantity = (SLabelNumericKeyPadInput)reference);
                    content.CloseComponent();
                }));
                items.CloseComponent();

                // Row 1, column 3 holds the VAT rate list only when IsVATRateVisible is true.
                // Otherwise the grid item is still emitted with empty content, so the cell layout
                // does not change.
                items.OpenComponent<GridLayoutItem>(28);
                items.AddComponentParameter(29, "Row", 1);
                items.AddComponentParameter(30, "Column", 3);
                items.AddAttribute(31, "ChildContent", (RenderFragment)(content =>
                {
                    if (IsVATRateVisible)
                    {
                        // VAT dropdown over FilteredVATRates, keyed by Id and labelled by IdName.
                        // A selection goes to OnVATRateChanged rather than being written into
                        // ItemToEdit here.
                        content.OpenComponent<SLabelDropdownList<VatItemDto, string>>(32);
                        content.AddComponentParameter(33, "Label", VATRateLabel());
                        content.AddComponentParameter(34, "Value", VATRateId);
                        content.AddAttribute(35, "class", "delivery-note-item-dropdown");
                        content.AddAttribute(36, "LabelClass", "delivery-note-item-dropdown-label-vat");
                        // Enabled follows IsPriceEditable alone. It does not also require
                        // WorkOrderAllow, as the price inputs do.
                        content.AddComponentParameter(37, "Enabled", IsPriceEditable);
                        content.AddComponentParameter(38, "Data", FilteredVATRates);
                        content.AddComponentParameter(39, "ValueField", "Id");
                        content.AddComponentParameter(40, "TextField", "IdName");
                        content.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string id) => await OnVATRateChanged(id)));
                        content.CloseComponent();
                    }
                }));
                items.CloseComponent();

                items.OpenComponent<GridLayoutItem>(42);
                items.AddComponentParameter(43, "Row", 2);
                items.AddComponentParameter(44, "Column", 1);
                items.AddAttribute(45, "ChildContent", (RenderFragment)(content =>
                {
                    // Net price input. It is editable only when prices may be edited, the work
                    // order allows it and PriceCalculationWithVAT is false, which is the exact
                    // opposite of the gross price cell. With IsPriceEditable and WorkOrderAllow
                    // both true, exactly one of the two price inputs accepts entry. With either of
                    // them false, both are locked.
                    content.OpenComponent<SLabelNumericKeyPadInput>(46);
                    content.AddComponentParameter(47, "Label", Loc.GetItemsPriceWithoutVAT());
                    content.AddComponentParameter(48, "Value", ItemToEdit.BasePriceWithoutVAT);
                    // Typed input flows through OnPriceWithoutVATChanged.
                    // OnValuesWithoutVATChanged receives the separate value-has-changed
                    // notification.
                    content.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, OnPriceWithoutVATChanged));
                    content.AddComponentParameter(50, "InputEnabled", IsPriceEditable && WorkOrderAllow && !PriceCalculationWithVAT);
                    content.AddComponentParameter(51, "KeyPadIsVisible", IsPriceEditable && WorkOrderAllow && !PriceCalculationWithVAT);
                    // Price decimals come from ParameterLoader.PriceNumberOfDecimals rather than
                    // from the common parameters used for quantity, with the same fallback of 2.
                    content.AddComponentParameter(52, "NumberOfDecimals", ParameterLoader?.PriceNumberOfDecimals ?? 2);
                    content.AddComponentParameter(53, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesWithoutVATChanged));
                    content.AddComponentParameter(54, "ReadOnly", IsReadOnly);
                    content.CloseComponent();
                }));
                items.CloseComponent();

                items.OpenComponent<GridLayoutItem>(55);
                items.AddComponentParameter(56, "Row", 2);
                items.AddComponentParameter(57, "Column", 3);
                items.AddAttribute(58, "ChildContent", (RenderFragment)(content =>
                {
                    // Gross price input, bound to ItemToEdit.BasePrice. Example: with
                    // IsPriceEditable, WorkOrderAllow and PriceCalculationWithVAT all true, this
                    // input and its keypad are on and the net price cell is locked. Set
                    // PriceCalculationWithVAT to false and the roles swap.
                    content.OpenComponent<SLabelNumericKeyPadInput>(59);
                    content.AddComponentParameter(60, "Label", Loc.GetItemsPrice());
                    content.AddComponentParameter(61, "Value", ItemToEdit.BasePrice);
                    content.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, OnPriceChanged));
                    // Like the net price, the gross price also needs IsPriceEditable and
                    // WorkOrderAllow.
                    content.AddComponentParameter(63, "InputEnabled", IsPriceEditable && WorkOrderAllow && PriceCalculationWithVAT);
                    content.AddComponentParameter(64, "KeyPadIsVisible", IsPriceEditable && WorkOrderAllow && PriceCalculationWithVAT);
                    content.AddComponentParameter(65, "NumberOfDecimals", ParameterLoader?.PriceNumberOfDecimals ?? 2);
                    // Its value-has-changed notification goes to OnValuesChanged, the same handler
                    // the value and final-value cells use, unlike the net price cell.
                    content.AddComponentParameter(66, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesChanged));
                    // Enter on the gross price hands CtrlPrice to OnEnterKeyDown. The net price
                    // input has no Enter handler and no captured reference.
                    content.AddComponentParameter(67, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlPrice)));
                    content.AddComponentParameter(68, "ReadOnly", IsReadOnly);
                    content.AddComponentReferenceCapture(69, reference => CtrlPrice = (SLabelNumericKeyPadInput)reference);
                    content.CloseComponent();
                }));
                items.CloseComponent();

                // Row 3 spans all three columns and holds the price-segment choice.
                items.OpenComponent<GridLayoutItem>(70);
                items.AddComponentParameter(71, "Row", 3);
                items.AddComponentParameter(72, "Column", 1);
                items.AddComponentParameter(73, "ColumnSpan", 3);
                items.AddAttribute(74, "ChildContent", (RenderFragment)(content =>
                {
                    // The segment list appears only when item price selection is allowed, segments
                    // exist, prices are editable and the work order allows it. IsPriceEditable and
                    // WorkOrderAllow are already required here, so the Enabled expression below is
                    // true whenever the list renders.
                    if (AllowItemPriceSelection && HasPriceSegments && IsPriceEditable && WorkOrderAllow)
                    {
                        content.OpenComponent<SLabelDropdownList<IdTextModel<string>, string>>(75);
                        content.AddComponentParameter(76, "Label", Loc.GetItemsSelectedPrice());
                        content.AddComponentParameter(77, "Enabled", IsPriceEditable && WorkOrderAllow);
                        content.AddComponentParameter(78, "Data", PriceSegmentList);
                        content.AddComponentParameter(79, "ValueField", "Id");
                        content.AddComponentParameter(80, "TextField", "Text");
                        content.AddComponentParameter(81, "Value", SelectedSegment);
                        // SelectedSegment is stored before ResetPrices runs, so the reset and the
                        // next render both see the new choice. The reset button further down
                        // passes "0" to the same method instead of a segment id.
                        content.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string val) => { SelectedSegment = val; await ResetPrices(val); }));
                        content.AddComponentParameter(83, "ReadOnly", IsReadOnly);
                        content.CloseComponent();
                    }
                }));
                items.CloseComponent();

                // Row 4, column 3 shows the item value. Row 4, column 1 shows the value without
                // VAT.
                items.OpenComponent<GridLayoutItem>(84);
                items.AddComponentParameter(85, "Row", 4);
                items.AddComponentParameter(86, "Column", 3);
                items.AddAttribute(87, "ChildContent", (RenderFragment)(content =>
                {
                    // Item value is display-only, with input and keypad off. Its decimals follow
                    // DocumentCalculationService.ValueNumberOfDecimals, while the
                    // value-without-VAT and final value cells fix theirs at 2.
                    content.OpenComponent<SLabelNumericKeyPadInput>(88);
                    content.AddComponentParameter(89, "Label", Loc.GetItemsValue());
                    content.AddComponentParameter(90, "InputEnabled", false);
                    content.AddComponentParameter(91, "KeyPadIsVisible", false);
                    content.AddComponentParameter(92, "Value", ItemToEdit.BaseValue);
                    content.AddComponentParameter(93, "NumberOfDecimals", DocumentCalculationService.ValueNumberOfDecimals);
                    content.AddComponentParameter(94, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesChanged));
                    content.AddComponentParameter(95, "ReadOnly", IsReadOnly);
                    content.CloseComponent();
                }));
                items.CloseComponent();

                items.OpenComponent<GridLayoutItem>(96);
                items.AddComponentParameter(97, "Row", 4);
                items.AddComponentParameter(98, "Column", 1);
                items.AddAttribute(99, "ChildContent", (RenderFragment)(content =>
                {
                    // Net value, also display-only and formatted with 0.00. It is the only
                    // computed cell whose ValueChanged writes back into ItemToEdit, here into
                    // BaseValueWithoutVAT.
                    content.OpenComponent<SLabelNumericKeyPadInput>(100);
                    content.AddComponentParameter(101, "Label", Loc.GetItemsValueWithoutVAT());
                    content.AddComponentParameter(102, "Format", "0.00");
                    // Format 0.00 and NumberOfDecimals 2 fix this cell at two places, whatever
                    // PriceNumberOfDecimals is.
                    content.AddComponentParameter(103, "NumberOfDecimals", 2);
                    content.AddComponentParameter(104, "InputEnabled", false);
                    content.AddComponentParameter(105, "KeyPadIsVisible", false);
                    content.AddComponentParameter(106, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesChanged));
                    content.AddComponentParameter(107, "ReadOnly", IsReadOnly);
                    content.AddComponentParameter(108, "Value", ItemToEdit.BaseValueWithoutVAT);
                    content.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => ItemToEdit.BaseValueWithoutVAT = value));
                    content.CloseComponent();
                }));
                items.CloseComponent();

                // DiscountCount picks one of five discount layouts. 0 shows only the final value
                // across row 5. 1 shows a single percentage with the final value beside it. 2
                // shows two discounts in row 5 and the final value in row 6. Any other count shows
                // three discounts for a delivery note item, and otherwise the same two-discount
                // layout as count 2. Each branch has its own sequence range, so switching layouts
                // replaces the cells instead of reusing them.
                if (DiscountCount == 0)
                {
                    // With no discounts, the final value takes the full width of row 5 through
                    // ColumnSpan 3.
                    items.OpenComponent<GridLayoutItem>(110);
                    items.AddComponentParameter(111, "Row", 5);
                    items.AddComponentParameter(112, "Column", 1);
                    items.AddComponentParameter(113, "ColumnSpan", 3);
                    items.AddAttribute(114, "ChildContent", (RenderFragment)(content =>
                    {
                        // The final value is display-only and bound to ItemToEdit.Value. It is
                        // captured as CtrlFinalValue in every branch, so Enter handling has a
                        // target whatever DiscountCount is.
                        content.OpenComponent<SLabelNumericKeyPadInput>(115);
                        content.AddComponentParameter(116, "Label", Loc.GetItemsFinalValue());
                        content.AddComponentParameter(117, "Format", "0.00");
                        content.AddComponentParameter(118, "NumberOfDecimals", 2);
                        content.AddComponentParameter(119, "InputEnabled", false);
                        content.AddComponentParameter(120, "KeyPadIsVisible", false);
                        content.AddComponentParameter(121, "Value", ItemToEdit.Value);
                        content.AddComponentParameter(122, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesChanged));
                        content.AddComponentParameter(123, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlFinalValue)));
                        content.AddComponentParameter(124, "ReadOnly", IsReadOnly);
                        content.AddComponentReferenceCapture(125, reference => CtrlFinalValue = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();
                }
                else if (DiscountCount == 1)
                {
                    items.OpenComponent<GridLayoutItem>(126);
                    items.AddComponentParameter(127, "Row", 5);
                    items.AddComponentParameter(128, "Column", 1);
                    items.AddAttribute(129, "ChildContent", (RenderFragment)(content =>
                    {
                        // Single discount, labelled with the generic percentage text rather than
                        // Discount1Text. Entry needs an item Type other than "V",
                        // DisableManualDiscount off on the item, WorkOrderAllow and
                        // DisableDiscountEditing off, all four at once. MinValue 0 and MaxValue
                        // 100 bound it as a percentage.
                        content.OpenComponent<SLabelNumericKeyPadInput>(130);
                        content.AddComponentParameter(131, "Label", Loc.GetInvoicesDiscountPercentage());
                        content.AddComponentParameter(132, "Format", "0.00");
                        content.AddComponentParameter(133, "InputEnabled", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(134, "KeyPadIsVisible", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(135, "NumberOfDecimals", 2);
                        content.AddComponentParameter(136, "MinValue", (decimal?)0m);
                        content.AddComponentParameter(137, "MaxValue", (decimal?)100m);
                        // Edits reach OnDiscountChanged with the field name DiscountPercent as a
                        // string. The other discount inputs pass DiscountPercent2 and
                        // DiscountPercent3 for the second and third fields.
                        content.AddComponentParameter(138, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnDiscountChanged(value, "DiscountPercent")));
                        content.AddComponentParameter(139, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlDiscount)));
                        // A delay setting of 0, so discount changes are reported without the wait
                        // quantity uses.
                        content.AddComponentParameter(140, "DebouceDelay", 0);
                        content.AddComponentParameter(141, "ReadOnly", IsReadOnly);
                        content.AddComponentParameter(142, "Value", ItemToEdit.DiscountPercent);
                        // ValueChanged stores the value in DiscountPercent, the field the Error
                        // block at the end checks against 0 and 100.
                        content.AddComponentParameter(143, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => ItemToEdit.DiscountPercent = value));
                        content.AddComponentReferenceCapture(144, reference => CtrlDiscount = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();

                    // In the one-discount layout the final value shares row 5, sitting in column 3
                    // beside the discount.
                    items.OpenComponent<GridLayoutItem>(145);
                    items.AddComponentParameter(146, "Row", 5);
                    items.AddComponentParameter(147, "Column", 3);
                    items.AddAttribute(148, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<SLabelNumericKeyPadInput>(149);
                        content.AddComponentParameter(150, "Label", Loc.GetItemsFinalValue());
                        content.AddComponentParameter(151, "Format", "0.00");
                        content.AddComponentParameter(152, "NumberOfDecimals", 2);
                        content.AddComponentParameter(153, "InputEnabled", false);
                        content.AddComponentParameter(154, "KeyPadIsVisible", false);
                        content.AddComponentParameter(155, "Value", ItemToEdit.Value);
                        content.AddComponentParameter(156, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesChanged));
                        content.AddComponentParameter(157, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlFinalValue)));
                        content.AddComponentParameter(158, "ReadOnly", IsReadOnly);
                        content.AddComponentReferenceCapture(159, reference => CtrlFinalValue = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();
                }
                else if (DiscountCount == 2)
                {
                    items.OpenComponent<GridLayoutItem>(160);
                    items.AddComponentParameter(161, "Row", 5);
                    items.AddComponentParameter(162, "Column", 1);
                    items.AddAttribute(163, "ChildContent", (RenderFragment)(content =>
                    {
                        // First of two discounts, labelled Discount1Text and bound to
                        // DiscountPercent. It uses the same enable rule and 0 to 100 range as the
                        // single-discount case.
                        content.OpenComponent<SLabelNumericKeyPadInput>(164);
                        content.AddComponentParameter(165, "Label", Discount1Text);
                        content.AddComponentParameter(166, "Format", "0.00");
                        content.AddComponentParameter(167, "InputEnabled", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(168, "KeyPadIsVisible", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(169, "NumberOfDecimals", 2);
                        content.AddComponentParameter(170, "MinValue", (decimal?)0m);
                        content.AddComponentParameter(171, "MaxValue", (decimal?)100m);
                        content.AddComponentParameter(172, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnDiscountChanged(value, "DiscountPercent")));
                        content.AddComponentParameter(173, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlDiscount)));
                        content.AddComponentParameter(174, "DebouceDelay", 0);
                        content.AddComponentParameter(175, "ReadOnly", IsReadOnly);
                        content.AddComponentParameter(176, "Value", ItemToEdit.DiscountPercent);
                        content.AddComponentParameter(177, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => ItemToEdit.DiscountPercent = value));
                        content.AddComponentReferenceCapture(178, reference => CtrlDiscount = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();

                    items.OpenComponent<GridLayoutItem>(179);
                    items.AddComponentParameter(180, "Row", 5);
                    items.AddComponentParameter(181, "Column", 3);
                    items.AddAttribute(182, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<SLabelNumericKeyPadInput>(183);
                        // The second discount binds DiscountPercent2 and reports under that name.
                        // Enter hands CtrlDiscount to OnEnterKeyDown, the same reference the first
                        // discount uses, while this control's own reference is kept in
                        // CtrlDiscount2.
                        content.AddComponentParameter(184, "Label", Discount2Text);
                        content.AddComponentParameter(185, "Format", "0.00");
                        content.AddComponentParameter(186, "InputEnabled", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(187, "KeyPadIsVisible", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(188, "NumberOfDecimals", 2);
                        content.AddComponentParameter(189, "MinValue", (decimal?)0m);
                        content.AddComponentParameter(190, "MaxValue", (decimal?)100m);
                        content.AddComponentParameter(191, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnDiscountChanged(value, "DiscountPercent2")));
                        content.AddComponentParameter(192, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlDiscount)));
                        content.AddComponentParameter(193, "DebouceDelay", 0);
                        content.AddComponentParameter(194, "ReadOnly", IsReadOnly);
                        content.AddComponentParameter(195, "Value", ItemToEdit.DiscountPercent2);
                        content.AddComponentParameter(196, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => ItemToEdit.DiscountPercent2 = value));
                        content.AddComponentReferenceCapture(197, reference => CtrlDiscount2 = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();

                    // With two discounts filling row 5, the final value moves down to row 6 across
                    // all columns.
                    items.OpenComponent<GridLayoutItem>(198);
                    items.AddComponentParameter(199, "Row", 6);
                    items.AddComponentParameter(200, "Column", 1);
                    items.AddComponentParameter(201, "ColumnSpan", 3);
                    items.AddAttribute(202, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<SLabelNumericKeyPadInput>(203);
                        content.AddComponentParameter(204, "Label", Loc.GetItemsFinalValue());
                        content.AddComponentParameter(205, "Format", "0.00");
                        content.AddComponentParameter(206, "NumberOfDecimals", 2);
                        content.AddComponentParameter(207, "InputEnabled", false);
                        content.AddComponentParameter(208, "KeyPadIsVisible", false);
                        content.AddComponentParameter(209, "Value", ItemToEdit.Value);
                        content.AddComponentParameter(210, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesChanged));
                        content.AddComponentParameter(211, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlFinalValue)));
                        content.AddComponentParameter(212, "ReadOnly", IsReadOnly);
                        content.AddComponentReferenceCapture(213, reference => CtrlFinalValue = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();
                }
                else if (ItemToEdit is DeliveryNoteItemDto)
                {
                    // Reached only when DiscountCount is not 0, 1 or 2 and the item is a
                    // DeliveryNoteItemDto. Three discounts fill row 5 and the left of row 6, and
                    // the final value takes row 6, column 3. Example: DiscountCount 3 on a
                    // delivery note item lands here, while the same count on an invoice item falls
                    // to the final else.
                    items.OpenComponent<GridLayoutItem>(214);
                    items.AddComponentParameter(215, "Row", 5);
                    items.AddComponentParameter(216, "Column", 1);
                    items.AddAttribute(217, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<SLabelNumericKeyPadInput>(218);
                        content.AddComponentParameter(219, "Label", Discount1Text);
                        content.AddComponentParameter(220, "Format", "0.00");
                        content.AddComponentParameter(221, "InputEnabled", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(222, "KeyPadIsVisible", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(223, "NumberOfDecimals", 2);
                        content.AddComponentParameter(224, "MinValue", (decimal?)0m);
                        content.AddComponentParameter(225, "MaxValue", (decimal?)100m);
                        content.AddComponentParameter(226, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnDiscountChanged(value, "DiscountPercent")));
                        content.AddComponentParameter(227, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlDiscount)));
                        content.AddComponentParameter(228, "DebouceDelay", 0);
                        content.AddComponentParameter(229, "ReadOnly", IsReadOnly);
                        content.AddComponentParameter(230, "Value", ItemToEdit.DiscountPercent);
                        content.AddComponentParameter(231, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => ItemToEdit.DiscountPercent = value));
                        content.AddComponentReferenceCapture(232, reference => CtrlDiscount = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();

                    items.OpenComponent<GridLayoutItem>(233);
                    items.AddComponentParameter(234, "Row", 5);
                    items.AddComponentParameter(235, "Column", 3);
                    items.AddAttribute(236, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<SLabelNumericKeyPadInput>(237);
                        content.AddComponentParameter(238, "Label", Discount2Text);
                        content.AddComponentParameter(239, "Format", "0.00");
                        content.AddComponentParameter(240, "InputEnabled", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(241, "KeyPadIsVisible", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(242, "NumberOfDecimals", 2);
                        content.AddComponentParameter(243, "MinValue", (decimal?)0m);
                        content.AddComponentParameter(244, "MaxValue", (decimal?)100m);
                        content.AddComponentParameter(245, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnDiscountChanged(value, "DiscountPercent2")));
                        content.AddComponentParameter(246, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlDiscount)));
                        content.AddComponentParameter(247, "DebouceDelay", 0);
                        content.AddComponentParameter(248, "ReadOnly", IsReadOnly);
                        content.AddComponentParameter(249, "Value", ItemToEdit.DiscountPercent2);
                        content.AddComponentParameter(250, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => ItemToEdit.DiscountPercent2 = value));
                        content.AddComponentReferenceCapture(251, reference => CtrlDiscount2 = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();

                    items.OpenComponent<GridLayoutItem>(252);
                    items.AddComponentParameter(253, "Row", 6);
                    items.AddComponentParameter(254, "Column", 1);
                    items.AddAttribute(255, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<SLabelNumericKeyPadInput>(256);
                        // The third discount binds DiscountPercent3 and keeps its reference in
                        // CtrlDiscount3. It appears in no other layout.
                        content.AddComponentParameter(257, "Label", Discount3Text);
                        content.AddComponentParameter(258, "Format", "0.00");
                        content.AddComponentParameter(259, "InputEnabled", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(260, "KeyPadIsVisible", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(261, "NumberOfDecimals", 2);
                        content.AddComponentParameter(262, "MinValue", (decimal?)0m);
                        content.AddComponentParameter(263, "MaxValue", (decimal?)100m);
                        content.AddComponentParameter(264, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnDiscountChanged(value, "DiscountPercent3")));
                        content.AddComponentParameter(265, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlDiscount)));
                        content.AddComponentParameter(266, "DebouceDelay", 0);
                        content.AddComponentParameter(267, "ReadOnly", IsReadOnly);
                        content.AddComponentParameter(268, "Value", ItemToEdit.DiscountPercent3);
                        content.AddComponentParameter(269, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => ItemToEdit.DiscountPercent3 = value));
                        content.AddComponentReferenceCapture(270, reference => CtrlDiscount3 = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();

                    // The final value sits beside the third discount in column 3 of row 6, without
                    // ColumnSpan.
                    items.OpenComponent<GridLayoutItem>(271);
                    items.AddComponentParameter(272, "Row", 6);
                    items.AddComponentParameter(273, "Column", 3);
                    items.AddAttribute(274, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<SLabelNumericKeyPadInput>(275);
                        content.AddComponentParameter(276, "Label", Loc.GetItemsFinalValue());
                        content.AddComponentParameter(277, "Format", "0.00");
                        content.AddComponentParameter(278, "NumberOfDecimals", 2);
                        content.AddComponentParameter(279, "InputEnabled", false);
                        content.AddComponentParameter(280, "KeyPadIsVisible", false);
                        content.AddComponentParameter(281, "Value", ItemToEdit.Value);
                        content.AddComponentParameter(282, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesChanged));
                        content.AddComponentParameter(283, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlFinalValue)));
                        content.AddComponentParameter(284, "ReadOnly", IsReadOnly);
                        content.AddComponentReferenceCapture(285, reference => CtrlFinalValue = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();
                }
                else
                {
                    // Any other DiscountCount on an item that is not a DeliveryNoteItemDto, such
                    // as 3 on an invoice item, renders the same cells as count 2 under separate
                    // sequence numbers.
                    items.OpenComponent<GridLayoutItem>(286);
                    items.AddComponentParameter(287, "Row", 5);
                    items.AddComponentParameter(288, "Column", 1);
                    items.AddAttribute(289, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<SLabelNumericKeyPadInput>(290);
                        content.AddComponentParameter(291, "Label", Discount1Text);
                        content.AddComponentParameter(292, "Format", "0.00");
                        content.AddComponentParameter(293, "InputEnabled", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(294, "KeyPadIsVisible", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(295, "NumberOfDecimals", 2);
                        content.AddComponentParameter(296, "MinValue", (decimal?)0m);
                        content.AddComponentParameter(297, "MaxValue", (decimal?)100m);
                        content.AddComponentParameter(298, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnDiscountChanged(value, "DiscountPercent")));
                        content.AddComponentParameter(299, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlDiscount)));
                        content.AddComponentParameter(300, "DebouceDelay", 0);
                        content.AddComponentParameter(301, "ReadOnly", IsReadOnly);
                        content.AddComponentParameter(302, "Value", ItemToEdit.DiscountPercent);
                        content.AddComponentParameter(303, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => ItemToEdit.DiscountPercent = value));
                        content.AddComponentReferenceCapture(304, reference => CtrlDiscount = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();

                    items.OpenComponent<GridLayoutItem>(305);
                    items.AddComponentParameter(306, "Row", 5);
                    items.AddComponentParameter(307, "Column", 3);
                    items.AddAttribute(308, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<SLabelNumericKeyPadInput>(309);
                        content.AddComponentParameter(310, "Label", Discount2Text);
                        content.AddComponentParameter(311, "Format", "0.00");
                        content.AddComponentParameter(312, "InputEnabled", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(313, "KeyPadIsVisible", (Item?.Type != "V") && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing);
                        content.AddComponentParameter(314, "NumberOfDecimals", 2);
                        content.AddComponentParameter(315, "MinValue", (decimal?)0m);
                        content.AddComponentParameter(316, "MaxValue", (decimal?)100m);
                        content.AddComponentParameter(317, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnDiscountChanged(value, "DiscountPercent2")));
                        content.AddComponentParameter(318, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlDiscount)));
                        content.AddComponentParameter(319, "DebouceDelay", 0);
                        content.AddComponentParameter(320, "ReadOnly", IsReadOnly);
                        content.AddComponentParameter(321, "Value", ItemToEdit.DiscountPercent2);
                        content.AddComponentParameter(322, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => ItemToEdit.DiscountPercent2 = value));
                        content.AddComponentReferenceCapture(323, reference => CtrlDiscount2 = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();

                    items.OpenComponent<GridLayoutItem>(324);
                    items.AddComponentParameter(325, "Row", 6);
                    items.AddComponentParameter(326, "Column", 1);
                    items.AddComponentParameter(327, "ColumnSpan", 3);
                    items.AddAttribute(328, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<SLabelNumericKeyPadInput>(329);
                        content.AddComponentParameter(330, "Label", Loc.GetItemsFinalValue());
                        content.AddComponentParameter(331, "Format", "0.00");
                        content.AddComponentParameter(332, "NumberOfDecimals", 2);
                        content.AddComponentParameter(333, "InputEnabled", false);
                        content.AddComponentParameter(334, "KeyPadIsVisible", false);
                        content.AddComponentParameter(335, "Value", ItemToEdit.Value);
                        content.AddComponentParameter(336, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesChanged));
                        content.AddComponentParameter(337, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlFinalValue)));
                        content.AddComponentParameter(338, "ReadOnly", IsReadOnly);
                        content.AddComponentReferenceCapture(339, reference => CtrlFinalValue = (SLabelNumericKeyPadInput)reference);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();
                }

                // Row 7 shows either the transaction type list, for delivery note items when
                // ShowTransactionType is true, or the margin text, for invoice items that carry a
                // Margin. The checks are exclusive, and any other case leaves row 7 empty.
                if (ItemToEdit is DeliveryNoteItemDto && ShowTransactionType)
                {
                    items.OpenComponent<GridLayoutItem>(340);
                    items.AddComponentParameter(341, "Row", 7);
                    items.AddComponentParameter(342, "Column", 1);
                    items.AddComponentParameter(343, "ColumnSpan", 3);
                    items.AddComponentParameter(344, "Class", "transaction-type-row");
                    items.AddAttribute(345, "ChildContent", (RenderFragment)(content =>
                    {
                        // Enum-valued dropdown over TransactionTypeList, keyed by Id and labelled
                        // by Name. The choice is routed to OnTransactionTypeChanged instead of
                        // being written into the item here.
                        content.OpenComponent<SLabelDropdownList<TransactionTypeModel, miteRen.Common.Enumerations.TransactionType>>(346);
                        content.AddComponentParameter(347, "Data", TransactionTypeList);
                        content.AddComponentParameter(348, "ValueField", "Id");
                        content.AddComponentParameter(349, "TextField", "Name");
                        content.AddComponentParameter(350, "Value", TransactionType);
                        content.AddComponentParameter(351, "ValueChanged", EventCallback.Factory.Create<miteRen.Common.Enumerations.TransactionType>(this, async (miteRen.Common.Enumerations.TransactionType transactionType) => await OnTransactionTypeChanged(transactionType)));
                        content.AddComponentParameter(352, "Label", Loc.GetDeliveryNotesDeliveryNoteTransactionType());
                        content.AddComponentParameter(353, "ReadOnly", IsReadOnly);
                        content.CloseComponent();
                    }));
                    items.CloseComponent();
                }
                else if (ItemToEdit is InvoiceItemDto invoiceItem)
                {
                    // A null Margin skips the row entirely.
                    if (invoiceItem.Margin != null)
                    {
                        items.OpenComponent<GridLayoutItem>(354);
                        items.AddComponentParameter(355, "Row", 7);
                        items.AddComponentParameter(356, "Column", 1);
                        items.AddComponentParameter(357, "ColumnSpan", 3);
                        items.AddComponentParameter(358, "Class", "transaction-type-row");
                        items.AddAttribute(359, "ChildContent", (RenderFragment)(content =>
                        {
                            // Otherwise the cell shows the localized label, a colon and MarginText
                            // as plain text, with no input.
                            content.AddContent(360, Loc.GetItemsMargin());
                            content.AddContent(361, ": ");
                            content.AddContent(362, invoiceItem.MarginText);
                        }));
                        items.CloseComponent();
                    }
                }

                items.OpenComponent<GridLayoutItem>(363);
                items.AddComponentParameter(364, "Row", 8);
                items.AddComponentParameter(365, "Column", 1);
                items.AddComponentParameter(366, "ColumnSpan", 3);
                items.AddAttribute(367, "ChildContent", (RenderFragment)(content =>
                {
                    // Free-text description written straight into ItemToEdit.Description. It shows
                    // 2 rows on mobile and 5 elsewhere, and can only be resized vertically.
                    content.OpenComponent<SLabelTextArea>(368);
                    content.AddComponentParameter(369, "Label", Loc.GetItemsDescription());
                    content.AddComponentParameter(370, "ResizeMode", TextAreaResizeMode.Vertical);
                    content.AddComponentParameter(371, "Rows", MobileHelper.IsMobile ? 2 : 5);
                    content.AddComponentParameter(372, "Value", ItemToEdit.Description);
                    content.AddComponentParameter(373, "ValueChanged", EventCallback.Factory.Create<string>(this, (string __value) => ItemToEdit.Description = __value));
                    content.CloseComponent();
                }));
                items.CloseComponent();

                // rowIndex counts the mobile-only rows added, so the rows after them shift down by
                // that many. Off mobile it stays 0.
                var rowIndex = 0;

                // Serial and batch fields exist only on mobile. Example: with CalculationRowIndex
                // 9 and both fields visible, serial takes row 9, batch row 10, and rowIndex ends
                // at 2. The discount summary, price summary and reset button then land in rows 12,
                // 13 and 14. With neither field shown they land in 10, 11 and 12.
                if (MobileHelper.IsMobile)
                {
                    if (IsSerialNumberVisible)
                    {
                        items.OpenComponent<GridLayoutItem>(374);
                        items.AddComponentParameter(375, "Row", CalculationRowIndex);
                        items.AddComponentParameter(376, "Column", 1);
                        items.AddComponentParameter(377, "ColumnSpan", 3);
                        items.AddAttribute(378, "ChildContent", (RenderFragment)(content =>
                        {
                            // The serial textbox is read-only, so the value is not typed here, and
                            // focusing it calls OnSerialFocus. The ValueChanged binding still
                            // writes any value the control reports into ItemToEdit.SerialNumber.
                            content.OpenComponent<SLabelTextBox>(379);
                            content.AddComponentParameter(380, "Label", Loc.GetItemsSerialNumber());
                            // OnEnterKeyDown is bound directly here, so it receives whatever
                            // argument the textbox sends rather than a captured control.
                            content.AddComponentParameter(381, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, new Func<object, Task>(OnEnterKeyDown)));
                            content.AddComponentParameter(382, "ReadOnly", true);
                            content.AddComponentParameter(383, "OnFocusIn", EventCallback.Factory.Create(this, OnSerialFocus));
                            content.AddComponentParameter(384, "Value", ItemToEdit.SerialNumber);
                            content.AddComponentParameter(385, "ValueChanged", EventCallback.Factory.Create<string>(this, (string __value) => ItemToEdit.SerialNumber = __value));
                            content.AddComponentReferenceCapture(386, reference => CtrlSerialNumber = (SLabelTextBox)reference);
                            content.CloseComponent();
                        }));
                        items.CloseComponent();
                        // Counts the serial row, so the batch field and everything after it move
                        // down by one.
                        rowIndex++;
                    }

                    if (IsBatchNumberVisible)
                    {
                        // Batch number follows serial when both show, at CalculationRowIndex plus
                        // the rows already added. When serial is hidden, batch takes
                        // CalculationRowIndex itself. It behaves like the serial field, with focus
                        // routed to OnBatchFocus.
                        items.OpenComponent<GridLayoutItem>(387);
                        items.AddComponentParameter(388, "Row", CalculationRowIndex + rowIndex);
                        items.AddComponentParameter(389, "Column", 1);
                        items.AddComponentParameter(390, "ColumnSpan", 3);
                        items.AddAttribute(391, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<SLabelTextBox>(392);
                            content.AddComponentParameter(393, "Label", Loc.GetItemsBatchNumber());
                            content.AddComponentParameter(394, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, new Func<object, Task>(OnEnterKeyDown)));
                            content.AddComponentParameter(395, "ReadOnly", true);
                            content.AddComponentParameter(396, "OnFocusIn", EventCallback.Factory.Create(this, OnBatchFocus));
                            content.AddComponentParameter(397, "Value", ItemToEdit.BatchNumber);
                            content.AddComponentParameter(398, "ValueChanged", EventCallback.Factory.Create<string>(this, (string __value) => ItemToEdit.BatchNumber = __value));
                            content.AddComponentReferenceCapture(399, reference => CtrlBatchNumber = (SLabelTextBox)reference);
                            content.CloseComponent();
                        }));
                        items.CloseComponent();
                        // Counts the batch row for the rows that follow.
                        rowIndex++;
                    }
                }

                items.OpenComponent<GridLayoutItem>(400);
                // The summaries and reset button start one row past CalculationRowIndex plus the
                // mobile rows. CalculationRowIndex itself is therefore taken only by a mobile
                // field.
                items.AddComponentParameter(401, "Row", CalculationRowIndex + 1 + rowIndex);
                items.AddComponentParameter(402, "Column", 1);
                items.AddComponentParameter(403, "ColumnSpan", 3);
                items.AddAttribute(404, "ChildContent", (RenderFragment)(content =>
                {
                    // Discount summary: a localized label, a colon, then the text
                    // ItemDiscountCalculationDescriptionCalc builds from the current item.
                    content.AddContent(405, Loc.GetItemsDiscountCalculation());
                    content.AddContent(406, ": ");
                    // The description helpers take the base DocumentItemDto.
                    content.AddContent(407, ItemDiscountCalculationDescriptionCalc(ItemToEdit));
                }));
                items.CloseComponent();

                items.OpenComponent<GridLayoutItem>(408);
                items.AddComponentParameter(409, "Row", CalculationRowIndex + 2 + rowIndex);
                items.AddComponentParameter(410, "Column", 1);
                items.AddComponentParameter(411, "ColumnSpan", 3);
                items.AddAttribute(412, "ChildContent", (RenderFragment)(content =>
                {
                    // Price summary, built the same way from ItemPriceCalculationDescriptionCalc.
                    content.AddContent(413, Loc.GetItemsPriceCalculation());
                    content.AddContent(414, ": ");
                    content.AddContent(415, ItemPriceCalculationDescriptionCalc(ItemToEdit));
                }));
                items.CloseComponent();

                items.OpenComponent<GridLayoutItem>(416);
                items.AddComponentParameter(417, "Row", CalculationRowIndex + 3 + rowIndex);
                items.AddComponentParameter(418, "Column", 1);
                items.AddComponentParameter(419, "ColumnSpan", 3);
                items.AddAttribute(420, "ChildContent", (RenderFragment)(content =>
                {
                    // Reset button, enabled under the same price-edit and work-order rule as the
                    // price inputs. It calls ResetPrices with "0" and, unlike the segment list,
                    // leaves SelectedSegment unchanged.
                    content.OpenComponent<TelerikButton>(421);
                    content.AddComponentParameter(422, "Enabled", IsPriceEditable && WorkOrderAllow);
                    content.AddComponentParameter(423, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs e) => await ResetPrices("0")));
                    content.AddAttribute(424, "ChildContent", (RenderFragment)(buttonContent =>
                    {
                        buttonContent.AddContent(425, Loc.GetItemsReset());
                    }));
                    content.CloseComponent();
                }));
                items.CloseComponent();
            }));
            // Closes the outer grid, so everything after this renders below it as siblings.
            __builder.CloseComponent();

            // Validation messages render below the grid, and only when Error is true. The two
            // discount checks are exclusive, so at most one discount message shows. The price
            // limit check is separate and can add a second message.
            if (Error)
            {
                // Only DiscountPercent is checked here, and a null value matches neither range.
                // Example: -5 shows the too-low text, 120 shows the too-high text, and 50 shows
                // nothing.
                if (ItemToEdit.DiscountPercent < 0 && ItemToEdit.DiscountPercent != null)
                {
                    // Each message is a span with class Error, styled red by the style block
                    // below.
                    __builder.OpenElement(426, "span");
                    __builder.AddAttribute(427, "class", "Error");
                    __builder.AddContent(428, Loc.GetInvoicesDiscountTooLowError());
                    __builder.CloseElement();
                }
                else if (ItemToEdit.DiscountPercent > 100 && ItemToEdit.DiscountPercent != null)
                {
                    __builder.OpenElement(429, "span");
                    __builder.AddAttribute(430, "class", "Error");
                    __builder.AddContent(431, Loc.GetInvoicesDiscountError());
                    __builder.CloseElement();
                }
                // An ItemPrice above 10000000 shows the max-value message. The limit is formatted
                // with 0.00 under the current culture, for example 10000000.00 where the period is
                // the decimal separator.
                if (ItemToEdit.ItemPrice > 10000000 && ItemToEdit.ItemPrice != null)
                {
                    __builder.OpenElement(432, "span");
                    __builder.AddAttribute(433, "class", "Error");
                    __builder.AddContent(434, CommonLoc.GetCommonTextMaxValueError(10000000.ToString("0.00")));
                    __builder.CloseElement();
                }
            }

            // A style block emitted with the component on every render. .Error colours the
            // messages, .transaction-type-row pads row 7, and the layout height is written between
            // the two markup pieces.
            __builder.OpenElement(435, "style");
            __builder.AddMarkupContent(436, "\r\n    .Error {\r\n        color: red;\r\n        font-weight: 500;\r\n    }\r\n\r\n    .transaction-type-row {\r\n        padding-top: 20px;\r\n    }\r\n\r\n    .document-item-layout {\r\n        height: ");
            // Height follows the optional rows: 650px when both the transaction type row and the
            // discount row apply, 600px when exactly one does, and 570px when neither does.
            // Example: HasTransactionTypeRow true and HasDiscountRow false gives 600px.
            __builder.AddContent(437, HasTransactionTypeRow && HasDiscountRow ? "650px" : HasTransactionTypeRow || HasDiscountRow ? "600px" : "570px");
            __builder.AddMarkupContent(438, ";\r\n    }\r\n");
            __builder.CloseElement();
        }
    }
}
