/*
 * Builds the editing form for one document item by emitting Blazor components straight into a
 * RenderTreeBuilder. The form covers quantity, VAT rate, prices, values, discounts, transaction
 * type or margin, description and calculation notes. RenderItemFields places each field in a
 * GridLayoutItem cell through AddGridItem, choosing rows, columns and which fields exist from
 * flags such as DiscountCount, IsPriceEditable, WorkOrderAllow, IsReadOnly and
 * MobileHelper.IsMobile. RenderDiscountInput and RenderFinalValueInput supply the inputs that
 * several layout branches repeat. Edits flow back through event callbacks into handlers and the
 * shared ItemToEdit object, and captured component references such as CtrlQuantity, CtrlPrice and
 * CtrlDiscount are handed to OnEnterKeyDown.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Presentation.Client.Model.DeliveryNote;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class DocumentItemDialogContent<TItem, TCalculation> : DocumentItemBaseDialogContent<TItem, TCalculation> where TItem : DocumentItemDto where TCalculation : DocumentItemDto
{
    /// <summary>
    /// Upper limit for the quantity input, 10,000,000,000, passed to its Max parameter.
    /// </summary>
    private const decimal MaxQuantity = 10000000000m;
    /// <summary>
    /// Upper bound passed to each discount input's MaxValue; with MinValue 0 it keeps every
    /// discount percentage between 0 and 100.
    /// </summary>
    private const decimal MaxDiscountPercent = 100m;

    /// <summary>
    /// Lays the item fields out on a grid with three column positions (1 and 3, or 1 spanning 3).
    /// Rows 1 to 8 are fixed: quantity and VAT, the two prices, price segment, the two values,
    /// discounts with the final value, transaction type or margin, and description. Rows from
    /// CalculationRowIndex onward hold mobile-only serial and batch fields, the two calculation
    /// descriptions and the reset button. Each AddGridItem call gets a sequence number at least six
    /// above the previous one, because AddGridItem uses sequence through sequence + 5.
    /// </summary>
    private void RenderItemFields(RenderTreeBuilder builder)
    {
        AddGridItem(builder, 13, 1, 1, null, null, content =>
        {
            // Sequence numbers inside the content lambda belong to the GridLayoutItem's child
            // fragment, so they only need to increase within that fragment.
            content.OpenComponent<SLabelNumericKeyPadInput>(17);
            content.AddComponentParameter(18, "Label", Loc.GetInvoicesQuantity());
            content.AddComponentParameter(19, "Value", ItemToEdit.Quantity);
            // Items whose Type is "V" get a locked quantity. A null Item makes the comparison
            // true, so editability then depends only on WorkOrderAllow.
            content.AddComponentParameter(20, "InputEnabled", Item?.Type != "V" && WorkOrderAllow);
            content.AddComponentParameter(21, "KeyPadIsVisible", Item?.Type != "V" && WorkOrderAllow);
            content.AddComponentParameter(22, "NumberOfDecimals", ParameterLoader?.CommonParameters?.QuantityNumberOfDecimals ?? 2);
            // OnQuantityChanged is wired both here and to ValueChanged below, so it can run for
            // either notification the input raises.
            content.AddComponentParameter(23, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnQuantityChanged));
            content.AddComponentParameter(24, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlQuantity)));
            // GetValueOrDefault turns a cleared input (null) into a quantity of 0 before the
            // handler sees it.
            content.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, async value => await OnQuantityChanged(value.GetValueOrDefault())));
            // Waits 500 ms after typing stops before reporting the value, unlike the discount
            // inputs, which use no delay.
            content.AddComponentParameter(26, "DebouceDelay", 500);
            content.AddComponentParameter(27, "Max", MaxQuantity);
            content.AddComponentParameter(28, "ReadOnly", IsReadOnly);
            // The captured reference is passed to OnEnterKeyDown when Enter is pressed in this
            // input.
            content.AddComponentReferenceCapture(29, reference => CtrlQuantity = (SLabelNumericKeyPadInput)reference);
            content.CloseComponent();
        });

        AddGridItem(builder, 31, 1, 3, null, null, content =>
        {
            // When the VAT rate is hidden, the grid cell is still emitted, only empty.
            if (IsVATRateVisible)
            {
                content.OpenComponent<SLabelDropdownList<VatItemDto, string>>(35);
                content.AddComponentParameter(36, "Label", VATRateLabel());
                content.AddComponentParameter(37, "Value", VATRateId);
                content.AddComponentParameter(38, "Class", "delivery-note-item-dropdown");
                content.AddComponentParameter(39, "LabelClass", "delivery-note-item-dropdown-label-vat");
                // The VAT rate can be changed whenever the price is editable; unlike the price
                // inputs, it does not also check WorkOrderAllow.
                content.AddComponentParameter(40, "Enabled", IsPriceEditable);
                content.AddComponentParameter(41, "Data", FilteredVATRates);
                content.AddComponentParameter(42, "ValueField", "Id");
                content.AddComponentParameter(43, "TextField", "IdName");
                content.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<string>(this, async id => await OnVATRateChanged(id)));
                content.CloseComponent();
            }
        });

        AddGridItem(builder, 46, 2, 1, null, null, content =>
        {
            content.OpenComponent<SLabelNumericKeyPadInput>(50);
            content.AddComponentParameter(51, "Label", Loc.GetItemsPriceWithoutVAT());
            content.AddComponentParameter(52, "Value", ItemToEdit.BasePriceWithoutVAT);
            content.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, OnPriceWithoutVATChanged));
            // Only one of the two prices can be edited at a time. When PriceCalculationWithVAT is
            // false, the price without VAT is editable. Otherwise the price with VAT is editable.
            // Either is editable only if the price is editable for the line and work orders allow it.
            content.AddComponentParameter(54, "InputEnabled", IsPriceEditable && WorkOrderAllow && !PriceCalculationWithVAT);
            content.AddComponentParameter(55, "KeyPadIsVisible", IsPriceEditable && WorkOrderAllow && !PriceCalculationWithVAT);
            content.AddComponentParameter(56, "NumberOfDecimals", ParameterLoader?.PriceNumberOfDecimals ?? 2);
            // Editing the net price reports through OnValuesWithoutVATChanged, while the gross
            // price and the display-only values report through OnValuesChanged.
            content.AddComponentParameter(57, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesWithoutVATChanged));
            content.AddComponentParameter(58, "ReadOnly", IsReadOnly);
            content.CloseComponent();
        });

        AddGridItem(builder, 60, 2, 3, null, null, content =>
        {
            content.OpenComponent<SLabelNumericKeyPadInput>(64);
            content.AddComponentParameter(65, "Label", Loc.GetItemsPrice());
            content.AddComponentParameter(66, "Value", ItemToEdit.BasePrice);
            content.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, OnPriceChanged));
            // Mirror of the net price rule: this input is enabled only when
            // PriceCalculationWithVAT is true.
            content.AddComponentParameter(68, "InputEnabled", IsPriceEditable && WorkOrderAllow && PriceCalculationWithVAT);
            content.AddComponentParameter(69, "KeyPadIsVisible", IsPriceEditable && WorkOrderAllow && PriceCalculationWithVAT);
            content.AddComponentParameter(70, "NumberOfDecimals", ParameterLoader?.PriceNumberOfDecimals ?? 2);
            content.AddComponentParameter(71, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesChanged));
            content.AddComponentParameter(72, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlPrice)));
            content.AddComponentParameter(73, "ReadOnly", IsReadOnly);
            content.AddComponentReferenceCapture(74, reference => CtrlPrice = (SLabelNumericKeyPadInput)reference);
            content.CloseComponent();
        });

        AddGridItem(builder, 76, 3, 1, 3, null, content =>
        {
            // The segment picker appears only when segment selection is allowed, segments exist
            // and the price may be edited. The Enabled parameter below therefore repeats
            // conditions that are already true whenever the picker is rendered.
            if (AllowItemPriceSelection && HasPriceSegments && IsPriceEditable && WorkOrderAllow)
            {
                content.OpenComponent<SLabelDropdownList<IdTextModel<string>, string>>(81);
                content.AddComponentParameter(82, "Label", Loc.GetItemsSelectedPrice());
                content.AddComponentParameter(83, "Enabled", IsPriceEditable && WorkOrderAllow);
                content.AddComponentParameter(84, "Data", PriceSegmentList);
                content.AddComponentParameter(85, "ValueField", "Id");
                content.AddComponentParameter(86, "TextField", "Text");
                content.AddComponentParameter(87, "Value", SelectedSegment);
                content.AddComponentParameter(88, "ValueChanged", EventCallback.Factory.Create<string>(this, async val =>
                {
                    // The chosen id is stored in SelectedSegment first, so the dropdown's Value
                    // matches the choice on the next render. ResetPrices then receives the same
                    // id.
                    SelectedSegment = val;
                    await ResetPrices(val);
                }));
                content.AddComponentParameter(89, "ReadOnly", IsReadOnly);
                content.CloseComponent();
            }
        });

        // Display-only gross value, rounded to DocumentCalculationService.ValueNumberOfDecimals
        // rather than the fixed two decimals of the net value beside it.
        AddGridItem(builder, 91, 4, 3, null, null, content =>
        {
            content.OpenComponent<SLabelNumericKeyPadInput>(95);
            content.AddComponentParameter(96, "Label", Loc.GetItemsValue());
            content.AddComponentParameter(97, "InputEnabled", false);
            content.AddComponentParameter(98, "KeyPadIsVisible", false);
            content.AddComponentParameter(99, "Value", ItemToEdit.BaseValue);
            content.AddComponentParameter(100, "NumberOfDecimals", DocumentCalculationService.ValueNumberOfDecimals);
            content.AddComponentParameter(101, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesChanged));
            content.AddComponentParameter(102, "ReadOnly", IsReadOnly);
            content.CloseComponent();
        });

        AddGridItem(builder, 104, 4, 1, null, null, content =>
        {
            content.OpenComponent<SLabelNumericKeyPadInput>(108);
            content.AddComponentParameter(109, "Label", Loc.GetItemsValueWithoutVAT());
            content.AddComponentParameter(110, "Format", "0.00");
            content.AddComponentParameter(111, "NumberOfDecimals", 2);
            content.AddComponentParameter(112, "InputEnabled", false);
            content.AddComponentParameter(113, "KeyPadIsVisible", false);
            content.AddComponentParameter(114, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesChanged));
            content.AddComponentParameter(115, "ReadOnly", IsReadOnly);
            content.AddComponentParameter(116, "Value", ItemToEdit.BaseValueWithoutVAT);
            // Writes back to ItemToEdit.BaseValueWithoutVAT even though the input is disabled, so
            // any value the control pushes lands on the item.
            content.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => ItemToEdit.BaseValueWithoutVAT = value));
            content.CloseComponent();
        });

        // Chooses the discount layout from DiscountCount. With 0, the final value fills row 5
        // across columns 1 to 3. With 1, the discount is in row 5 column 1 and the final value in
        // row 5 column 3. With 2, both discounts are in row 5 and the final value spans row 6.
        if (DiscountCount != 0)
        {
            if (DiscountCount == 1)
            {
                AddGridItem(builder, 118, 5, 1, null, null, content => RenderDiscountInput(content, Loc.GetInvoicesDiscountPercentage(), "DiscountPercent", ItemToEdit.DiscountPercent, value => ItemToEdit.DiscountPercent = value, reference => CtrlDiscount = reference));
                AddGridItem(builder, 138, 5, 3, null, null, RenderFinalValueInput);
            }
            else if (DiscountCount == 2)
            {
                AddGridItem(builder, 153, 5, 1, null, null, content => RenderDiscountInput(content, Discount1Text, "DiscountPercent", ItemToEdit.DiscountPercent, value => ItemToEdit.DiscountPercent = value, reference => CtrlDiscount = reference));
                AddGridItem(builder, 173, 5, 3, null, null, content => RenderDiscountInput(content, Discount2Text, "DiscountPercent2", ItemToEdit.DiscountPercent2, value => ItemToEdit.DiscountPercent2 = value, reference => CtrlDiscount2 = reference));
                AddGridItem(builder, 193, 6, 1, 3, null, RenderFinalValueInput);
            }
            else if (ItemToEdit is DeliveryNoteItemDto)
            {
                AddGridItem(builder, 209, 5, 1, null, null, content => RenderDiscountInput(content, Discount1Text, "DiscountPercent", ItemToEdit.DiscountPercent, value => ItemToEdit.DiscountPercent = value, reference => CtrlDiscount = reference));
                AddGridItem(builder, 229, 5, 3, null, null, content => RenderDiscountInput(content, Discount2Text, "DiscountPercent2", ItemToEdit.DiscountPercent2, value => ItemToEdit.DiscountPercent2 = value, reference => CtrlDiscount2 = reference));
                AddGridItem(builder, 249, 6, 1, null, null, content => RenderDiscountInput(content, Discount3Text, "DiscountPercent3", ItemToEdit.DiscountPercent3, value => ItemToEdit.DiscountPercent3 = value, reference => CtrlDiscount3 = reference));
                AddGridItem(builder, 269, 6, 3, null, null, RenderFinalValueInput);
            }
            else
            {
                AddGridItem(builder, 284, 5, 1, null, null, content => RenderDiscountInput(content, Discount1Text, "DiscountPercent", ItemToEdit.DiscountPercent, value => ItemToEdit.DiscountPercent = value, reference => CtrlDiscount = reference));
                AddGridItem(builder, 304, 5, 3, null, null, content => RenderDiscountInput(content, Discount2Text, "DiscountPercent2", ItemToEdit.DiscountPercent2, value => ItemToEdit.DiscountPercent2 = value, reference => CtrlDiscount2 = reference));
                AddGridItem(builder, 324, 6, 1, 3, null, RenderFinalValueInput);
            }
        }
        else
        {
            // No discounts: the final value alone takes row 5, across columns 1 to 3.
            AddGridItem(builder, 340, 5, 1, 3, null, RenderFinalValueInput);
        }

        // Row 7 shows either the transaction-type picker for a delivery-note item, or, failing
        // that, an invoice item's margin text when a margin is set. Otherwise row 7 stays empty.
        if (ItemToEdit is DeliveryNoteItemDto && ShowTransactionType)
        {
            AddGridItem(builder, 356, 7, 1, 3, "transaction-type-row", content =>
            {
                content.OpenComponent<SLabelDropdownList<TransactionTypeModel, TransactionType>>(362);
                content.AddComponentParameter(363, "Data", TransactionTypeList);
                content.AddComponentParameter(364, "ValueField", "Id");
                content.AddComponentParameter(365, "TextField", "Name");
                content.AddComponentParameter(366, "Value", TransactionType);
                content.AddComponentParameter(367, "ValueChanged", EventCallback.Factory.Create<TransactionType>(this, async transactionType => await OnTransactionTypeChanged(transactionType)));
                content.AddComponentParameter(368, "Label", Loc.GetDeliveryNotesDeliveryNoteTransactionType());
                content.AddComponentParameter(369, "ReadOnly", IsReadOnly);
                content.CloseComponent();
            });
        }
        else if (ItemToEdit is InvoiceItemDto invoiceItem && invoiceItem.Margin.HasValue)
        {
            // The lambda captures the pattern variable invoiceItem, so MarginText is read from the
            // item when the fragment renders.
            AddGridItem(builder, 370, 7, 1, 3, "transaction-type-row", content =>
            {
                content.AddContent(376, Loc.GetItemsMargin());
                content.AddContent(377, ": ");
                content.AddContent(378, invoiceItem.MarginText);
            });
        }

        AddGridItem(builder, 379, 8, 1, 3, null, content =>
        {
            content.OpenComponent<SLabelTextArea>(384);
            content.AddComponentParameter(385, "Label", Loc.GetItemsDescription());
            content.AddComponentParameter(386, "ResizeMode", TextAreaResizeMode.Auto);
            // The description box has 2 rows on mobile and 5 otherwise; the cast to int? matches
            // the nullable Rows parameter.
            content.AddComponentParameter(387, "Rows", (int?)(MobileHelper.IsMobile ? 2 : 5));
            content.AddComponentParameter(388, "Value", ItemToEdit.Description);
            content.AddComponentParameter(389, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ItemToEdit.Description = value));
            content.CloseComponent();
        });

        // Counts the serial and batch rows added on mobile, so the rows after them shift down.
        // Example: with both visible, serial uses CalculationRowIndex, batch uses
        // CalculationRowIndex + 1, extraRows becomes 2, and the discount description lands on
        // CalculationRowIndex + 3. Off mobile, extraRows stays 0.
        var extraRows = 0;
        if (MobileHelper.IsMobile)
        {
            if (IsSerialNumberVisible)
            {
                AddGridItem(builder, 390, CalculationRowIndex, 1, 3, null, content =>
                {
                    content.OpenComponent<SLabelTextBox>(395);
                    content.AddComponentParameter(396, "Label", Loc.GetItemsSerialNumber());
                    content.AddComponentParameter(397, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, OnEnterKeyDown));
                    // The text box is read-only, so typing never edits the serial number here; the
                    // focus handler OnSerialFocus is the hook for handling it.
                    content.AddComponentParameter(398, "ReadOnly", true);
                    content.AddComponentParameter(399, "OnFocusIn", EventCallback.Factory.Create(this, OnSerialFocus));
                    content.AddComponentParameter(400, "Value", ItemToEdit.SerialNumber);
                    content.AddComponentParameter(401, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ItemToEdit.SerialNumber = value));
                    content.AddComponentReferenceCapture(402, reference => CtrlSerialNumber = (SLabelTextBox)reference);
                    content.CloseComponent();
                });
                extraRows++;
            }

            if (IsBatchNumberVisible)
            {
                // Adding extraRows puts the batch field directly under the serial field when that
                // is shown, or at CalculationRowIndex when it is not.
                AddGridItem(builder, 403, CalculationRowIndex + extraRows, 1, 3, null, content =>
                {
                    content.OpenComponent<SLabelTextBox>(408);
                    content.AddComponentParameter(409, "Label", Loc.GetItemsBatchNumber());
                    content.AddComponentParameter(410, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, OnEnterKeyDown));
                    content.AddComponentParameter(411, "ReadOnly", true);
                    content.AddComponentParameter(412, "OnFocusIn", EventCallback.Factory.Create(this, OnBatchFocus));
                    content.AddComponentParameter(413, "Value", ItemToEdit.BatchNumber);
                    content.AddComponentParameter(414, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ItemToEdit.BatchNumber = value));
                    content.AddComponentReferenceCapture(415, reference => CtrlBatchNumber = (SLabelTextBox)reference);
                    content.CloseComponent();
                });
                extraRows++;
            }
        }

        // The CalculationRowIndex + extraRows row itself holds a serial or batch field or stays
        // empty, so the calculation texts start one row below it.
        AddGridItem(builder, 416, CalculationRowIndex + 1 + extraRows, 1, 3, null, content =>
        {
            content.AddContent(421, Loc.GetItemsDiscountCalculation());
            content.AddContent(422, ": ");
            content.AddContent(423, ItemDiscountCalculationDescriptionCalc(ItemToEdit));
        });

        AddGridItem(builder, 425, CalculationRowIndex + 2 + extraRows, 1, 3, null, content =>
        {
            content.AddContent(430, Loc.GetItemsPriceCalculation());
            content.AddContent(431, ": ");
            content.AddContent(432, ItemPriceCalculationDescriptionCalc(ItemToEdit));
        });

        AddGridItem(builder, 434, CalculationRowIndex + 3 + extraRows, 1, 3, null, content =>
        {
            content.OpenComponent<TelerikButton>(439);
            content.AddComponentParameter(440, "Enabled", IsPriceEditable && WorkOrderAllow);
            // The reset button always passes the fixed id "0" to ResetPrices rather than
            // SelectedSegment, and it leaves SelectedSegment unchanged.
            content.AddComponentParameter(441, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async args => await ResetPrices("0")));
            content.AddAttribute(442, "ChildContent", (RenderFragment)(text => text.AddContent(443, Loc.GetItemsReset())));
            content.CloseComponent();
        });
    }

    /// <summary>
    /// Wraps a fragment in a GridLayoutItem at the given row and column. It reserves sequence
    /// numbers sequence to sequence + 5, which is why callers space their numbers at least six
    /// apart.
    /// </summary>
    private static void AddGridItem(RenderTreeBuilder builder, int sequence, int row, int column, int? columnSpan, string cssClass, RenderFragment content)
    {
        builder.OpenComponent<GridLayoutItem>(sequence);
        builder.AddComponentParameter(sequence + 1, "Row", (int?)row);
        builder.AddComponentParameter(sequence + 2, "Column", (int?)column);
        // ColumnSpan and Class are added only when given, so a null leaves the GridLayoutItem's
        // own defaults. Their reserved sequence numbers are then skipped, which Blazor allows as
        // long as the order still increases.
        if (columnSpan.HasValue)
        {
            builder.AddComponentParameter(sequence + 3, "ColumnSpan", columnSpan);
        }
        if (cssClass != null)
        {
            builder.AddComponentParameter(sequence + 4, "Class", cssClass);
        }
        builder.AddAttribute(sequence + 5, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders one discount percentage input. Callers pass the label, the property name that tells
    /// OnDiscountChanged which of up to three discounts changed, a setter that writes the value
    /// back to ItemToEdit, and a setter that stores the component reference in CtrlDiscount,
    /// CtrlDiscount2 or CtrlDiscount3.
    /// </summary>
    private void RenderDiscountInput(RenderTreeBuilder builder, string label, string propertyName, decimal? value, Action<decimal?> setValue, Action<SLabelNumericKeyPadInput> setReference)
    {
        // A discount is editable only if the item is not of Type "V", the item does not disable
        // manual discounts, work orders allow it, and discount editing is not switched off for the
        // dialog. All four must hold.
        var editable = Item?.Type != "V" && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing;

        // Numbering restarts at 0 because this runs inside a GridLayoutItem child fragment, which
        // has its own sequence space.
        builder.OpenComponent<SLabelNumericKeyPadInput>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Format", "0.00");
        builder.AddComponentParameter(3, "InputEnabled", editable);
        builder.AddComponentParameter(4, "KeyPadIsVisible", editable);
        builder.AddComponentParameter(5, "NumberOfDecimals", 2);
        // Together with MaxValue this holds the input to the 0 to 100 percent range.
        builder.AddComponentParameter(6, "MinValue", (decimal?)0m);
        builder.AddComponentParameter(7, "MaxValue", (decimal?)MaxDiscountPercent);
        // The handler is called synchronously inside the callback and is not awaited.
        builder.AddComponentParameter(8, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, changed => { OnDiscountChanged(changed, propertyName); }));
        builder.AddComponentParameter(9, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlDiscount)));
        // A delay of 0 reports each change immediately, so the discount handler reacts without the
        // 500 ms wait the quantity input uses.
        builder.AddComponentParameter(10, "DebouceDelay", 0);
        builder.AddComponentParameter(11, "ReadOnly", IsReadOnly);
        builder.AddComponentParameter(12, "Value", value);
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, setValue));
        // The reference is routed through the caller's setter, so each of the three discount
        // inputs fills its own field.
        builder.AddComponentReferenceCapture(14, reference => setReference((SLabelNumericKeyPadInput)reference));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the display-only final value with two decimals. Exactly one layout branch in
    /// RenderItemFields calls it, so CtrlFinalValue points at a single instance.
    /// </summary>
    private void RenderFinalValueInput(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SLabelNumericKeyPadInput>(0);
        builder.AddComponentParameter(1, "Label", Loc.GetItemsFinalValue());
        builder.AddComponentParameter(2, "Format", "0.00");
        builder.AddComponentParameter(3, "NumberOfDecimals", 2);
        builder.AddComponentParameter(4, "InputEnabled", false);
        builder.AddComponentParameter(5, "KeyPadIsVisible", false);
        builder.AddComponentParameter(6, "Value", ItemToEdit.Value);
        builder.AddComponentParameter(7, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValuesChanged));
        builder.AddComponentParameter(8, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => await OnEnterKeyDown(CtrlFinalValue)));
        builder.AddComponentParameter(9, "ReadOnly", IsReadOnly);
        builder.AddComponentReferenceCapture(10, reference => CtrlFinalValue = (SLabelNumericKeyPadInput)reference);
        builder.CloseComponent();
    }
}
