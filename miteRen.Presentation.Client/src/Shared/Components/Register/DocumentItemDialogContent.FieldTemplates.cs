namespace miteRen.Presentation.Client.Shared.Components.Register;

using Common.DTOs.Document;
using Common.Enumerations;
using Common.Localization.Shared;
using Common.UI;
using Common.UI.Helpers;
using Common.UI.Shared.Components.Controls;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Model.DeliveryNote;
using Telerik.Blazor;
using Telerik.Blazor.Components;

public partial class DocumentItemDialogContent<TItem, TCalculation> : DocumentItemBaseDialogContent<TItem, TCalculation>
    where TItem : DocumentItemDto
    where TCalculation : DocumentItemDto
{
#if REPEAT_BUILT_FROM_DocumentItemDialogContent_Handlers // repeat: the build takes these members from DocumentItemDialogContent.Handlers.cs
    #region Fields + Props

    List<TransactionTypeModel> TransactionTypeList;

    private TransactionType TransactionType { get; set; }

    private SLabelNumericKeyPadInput CtrlDiscount { get; set; }

    private SLabelNumericKeyPadInput CtrlDiscount2 { get; set; }

    private SLabelNumericKeyPadInput CtrlFinalValue { get; set; }

    private SLabelTextBox CtrlSerialNumber { get; set; }

    private SLabelTextBox CtrlBatchNumber { get; set; }

    private ClientLocalizer Loc { get; set; }

    #endregion Fields + Props
#endif

    #region Template

    /// <summary>
    /// Renders the read-only final value of the line. Input and keypad are off, so the value only
    /// changes when ItemToEdit.Value changes elsewhere. The shown reference capture stores the
    /// instance in CtrlFinalValue.
    /// </summary>
    private void RenderFinalValue(RenderTreeBuilder __builder3)
    {
        __builder3.OpenComponent<SLabelNumericKeyPadInput>(0);
        __builder3.AddComponentParameter(1, "Label", Loc.GetItemsFinalValue());
        __builder3.AddComponentParameter(2, "Format", "0.00");
        __builder3.AddComponentParameter(3, "NumberOfDecimals", 2);
        __builder3.AddComponentParameter(4, "InputEnabled", false);
        __builder3.AddComponentParameter(5, "KeyPadIsVisible", false);
        __builder3.AddComponentParameter(6, "Value", ItemToEdit.Value);
        __builder3.AddComponentParameter(7, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnValuesChanged(value)));
        __builder3.AddComponentParameter(8, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => { await OnEnterKeyDown(CtrlFinalValue); }));
        __builder3.AddComponentParameter(9, "ReadOnly", IsReadOnly);
        // RenderFinalValueSecond and RenderFinalValueThird write to this same field, so
        // CtrlFinalValue holds whichever of the three was rendered last. Enter on any of them
        // passes that instance.
        __builder3.AddComponentReferenceCapture(10, value => CtrlFinalValue = (SLabelNumericKeyPadInput)value);
        __builder3.CloseComponent();
    }

    private void RenderDiscount(RenderTreeBuilder __builder3)
    {
        // y is the upper limit of the percentage. Together with MinValue 0, the input stays
        // between 0 and 100, so 12.5 is accepted and 150 is not.
        var y = 100;
        // The discount can be typed only if the line type is not "V", manual discount is not
        // turned off for the item, the work order allows it and editing is not turned off for the
        // dialog. If any of these fails, both input and keypad are hidden.
        var discountEditable = ((DocumentItemDto)this.Item)?.Type != "V" && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing;

        __builder3.OpenComponent<SLabelNumericKeyPadInput>(0);
        __builder3.AddComponentParameter(1, "Label", Discount1Text);
        __builder3.AddComponentParameter(2, "Format", "0.00");
        __builder3.AddComponentParameter(3, "InputEnabled", discountEditable);
        __builder3.AddComponentParameter(4, "KeyPadIsVisible", discountEditable);
        __builder3.AddComponentParameter(5, "NumberOfDecimals", 2);
        __builder3.AddComponentParameter(6, "MinValue", (decimal?)0m);
        __builder3.AddComponentParameter(7, "MaxValue", (decimal?)y);
        // OnValueHasChanged names the changed property as "DiscountPercent", so one handler can
        // serve both discount fields. The string must match what OnDiscountChanged expects.
        __builder3.AddComponentParameter(8, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnDiscountChanged(value, "DiscountPercent")));
        __builder3.AddComponentParameter(9, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => { await OnEnterKeyDown(CtrlDiscount); }));
        // A debounce of zero passes each change on at once, so the discount handler runs on every
        // keystroke, not after a pause.
        __builder3.AddComponentParameter(10, "DebouceDelay", 0);
        __builder3.AddComponentParameter(11, "ReadOnly", IsReadOnly);
        __builder3.AddComponentParameter(12, "Value", ItemToEdit.DiscountPercent);
        // ValueChanged writes the typed value back into ItemToEdit.DiscountPercent.
        // OnValueHasChanged above is a separate callback that reacts to the change.
        __builder3.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => { ItemToEdit.DiscountPercent = value; }));
        __builder3.AddComponentReferenceCapture(14, value => CtrlDiscount = (SLabelNumericKeyPadInput)value);
        __builder3.CloseComponent();
    }

    /// <summary>
    /// Same rules as RenderDiscount, but bound to DiscountPercent2 and reported as
    /// "DiscountPercent2". Keep the editable condition of the two fields the same, or one discount
    /// could be edited while the other is locked.
    /// </summary>
    private void RenderDiscount2(RenderTreeBuilder __builder3)
    {
        var y = 100;
        var discountEditable = ((DocumentItemDto)this.Item)?.Type != "V" && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing;

        __builder3.OpenComponent<SLabelNumericKeyPadInput>(0);
        __builder3.AddComponentParameter(1, "Label", Discount2Text);
        __builder3.AddComponentParameter(2, "Format", "0.00");
        __builder3.AddComponentParameter(3, "InputEnabled", discountEditable);
        __builder3.AddComponentParameter(4, "KeyPadIsVisible", discountEditable);
        __builder3.AddComponentParameter(5, "NumberOfDecimals", 2);
        __builder3.AddComponentParameter(6, "MinValue", (decimal?)0m);
        __builder3.AddComponentParameter(7, "MaxValue", (decimal?)y);
        // The property name here must stay "DiscountPercent2" so the handler updates the second
        // discount and not the first.
        __builder3.AddComponentParameter(8, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnDiscountChanged(value, "DiscountPercent2")));
        __builder3.AddComponentParameter(9, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => { await OnEnterKeyDown(CtrlDiscount2); }));
        __builder3.AddComponentParameter(10, "DebouceDelay", 0);
        __builder3.AddComponentParameter(11, "ReadOnly", IsReadOnly);
        __builder3.AddComponentParameter(12, "Value", ItemToEdit.DiscountPercent2);
        __builder3.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => { ItemToEdit.DiscountPercent2 = value; }));
        __builder3.AddComponentReferenceCapture(14, value => CtrlDiscount2 = (SLabelNumericKeyPadInput)value);
        __builder3.CloseComponent();
    }

    /// <summary>
    /// Same markup as RenderFinalValue. It shares CtrlFinalValue, so only one of these final-value
    /// renderers should be on screen at a time.
    /// </summary>
    private void RenderFinalValueSecond(RenderTreeBuilder __builder3)
    {
        __builder3.OpenComponent<SLabelNumericKeyPadInput>(0);
        __builder3.AddComponentParameter(1, "Label", Loc.GetItemsFinalValue());
        __builder3.AddComponentParameter(2, "Format", "0.00");
        __builder3.AddComponentParameter(3, "NumberOfDecimals", 2);
        __builder3.AddComponentParameter(4, "InputEnabled", false);
        __builder3.AddComponentParameter(5, "KeyPadIsVisible", false);
        __builder3.AddComponentParameter(6, "Value", ItemToEdit.Value);
        __builder3.AddComponentParameter(7, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnValuesChanged(value)));
        __builder3.AddComponentParameter(8, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => { await OnEnterKeyDown(CtrlFinalValue); }));
        __builder3.AddComponentParameter(9, "ReadOnly", IsReadOnly);
        __builder3.AddComponentReferenceCapture(10, value => CtrlFinalValue = (SLabelNumericKeyPadInput)value);
        __builder3.CloseComponent();
    }

    /// <summary>
    /// A third copy of the final-value renderer. It also writes to CtrlFinalValue.
    /// </summary>
    private void RenderFinalValueThird(RenderTreeBuilder __builder3)
    {
        __builder3.OpenComponent<SLabelNumericKeyPadInput>(0);
        __builder3.AddComponentParameter(1, "Label", Loc.GetItemsFinalValue());
        __builder3.AddComponentParameter(2, "Format", "0.00");
        __builder3.AddComponentParameter(3, "NumberOfDecimals", 2);
        __builder3.AddComponentParameter(4, "InputEnabled", false);
        __builder3.AddComponentParameter(5, "KeyPadIsVisible", false);
        __builder3.AddComponentParameter(6, "Value", ItemToEdit.Value);
        __builder3.AddComponentParameter(7, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => OnValuesChanged(value)));
        __builder3.AddComponentParameter(8, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, async () => { await OnEnterKeyDown(CtrlFinalValue); }));
        __builder3.AddComponentParameter(9, "ReadOnly", IsReadOnly);
        __builder3.AddComponentReferenceCapture(10, value => CtrlFinalValue = (SLabelNumericKeyPadInput)value);
        __builder3.CloseComponent();
    }

    private void RenderTransactionType(RenderTreeBuilder __builder3)
    {
        __builder3.OpenComponent<SLabelDropdownList<TransactionTypeModel, TransactionType>>(0);
        __builder3.AddComponentParameter(1, "Data", TransactionTypeList);
        // TextField is bound to "Id" and ValueField to "Name". The shown text and the selected
        // value come from those properties as named here.
        __builder3.AddComponentParameter(2, "TextField", "Id");
        __builder3.AddComponentParameter(3, "ValueField", "Name");
        __builder3.AddComponentParameter(4, "Value", TransactionType);
        // OnChange awaits OnTransactionTypeChanged. The Value shown is the TransactionType
        // property, so the dropdown shows the new choice only if that handler updates it.
        __builder3.AddComponentParameter(5, "OnChange", EventCallback.Factory.Create<TransactionType>(this, async (TransactionType transactionType) => await OnTransactionTypeChanged(transactionType)));
        __builder3.AddComponentParameter(6, "Label", Loc.GetDeliveryNotesDeliveryNoteTransactionType());
        __builder3.AddComponentParameter(7, "ReadOnly", IsReadOnly);
        __builder3.CloseComponent();
    }

    private void RenderDescription(RenderTreeBuilder __builder3)
    {
        __builder3.OpenComponent<SLabelTextArea>(0);
        __builder3.AddComponentParameter(1, "Label", Loc.GetItemsDescription());
        __builder3.AddComponentParameter(2, "ResizeMode", TextAreaResizeMode.Auto);
        // Mobile gets 2 rows and other devices get 5. The cast to int? matches the parameter type
        // of the text area.
        __builder3.AddComponentParameter(3, "Rows", (int?)(MobileHelper.IsMobile ? 2 : 5));
        __builder3.AddComponentParameter(4, "Value", ItemToEdit.Description);
        __builder3.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { ItemToEdit.Description = value; }));
        __builder3.CloseComponent();
    }

    private void RenderSerialNumber(RenderTreeBuilder __builder3)
    {
        __builder3.OpenComponent<SLabelTextBox>(0);
        __builder3.AddComponentParameter(1, "Label", Loc.GetItemsSerialNumber());
        __builder3.AddComponentParameter(2, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, new Func<object, Task>(OnEnterKeyDown)));
        // Serial and batch numbers cannot be typed. The value can only change through the focus
        // handler or through ValueChanged.
        __builder3.AddComponentParameter(3, "ReadOnly", true);
        // Focusing the box runs OnSerialFocus. Since typing is blocked, this is how the value is
        // entered.
        __builder3.AddComponentParameter(4, "OnFocusIn", EventCallback.Factory.Create(this, new Func<Task>(OnSerialFocus)));
        __builder3.AddComponentParameter(5, "Value", ItemToEdit.SerialNumber);
        __builder3.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { ItemToEdit.SerialNumber = value; }));
        __builder3.AddComponentReferenceCapture(7, value => CtrlSerialNumber = (SLabelTextBox)value);
        __builder3.CloseComponent();
    }

    private void RenderBatchNumber(RenderTreeBuilder __builder3)
    {
        __builder3.OpenComponent<SLabelTextBox>(0);
        __builder3.AddComponentParameter(1, "Label", Loc.GetItemsBatchNumber());
        __builder3.AddComponentParameter(2, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, new Func<object, Task>(OnEnterKeyDown)));
        __builder3.AddComponentParameter(3, "ReadOnly", true);
        // Like the serial number, the batch box is read-only, and focus runs OnBatchFocus.
        __builder3.AddComponentParameter(4, "OnFocusIn", EventCallback.Factory.Create(this, new Func<Task>(OnBatchFocus)));
        __builder3.AddComponentParameter(5, "Value", ItemToEdit.BatchNumber);
        __builder3.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { ItemToEdit.BatchNumber = value; }));
        __builder3.AddComponentReferenceCapture(7, value => CtrlBatchNumber = (SLabelTextBox)value);
        __builder3.CloseComponent();
    }

    void RenderDiscountCalculation(RenderTreeBuilder __builder3)
    {
        __builder3.AddContent(0, Loc.GetItemsDiscountCalculation());
        __builder3.AddContent(1, ": ");
        // The description is built from ItemToEdit, so it reflects unsaved edits made in the
        // dialog, not the original Item.
        __builder3.AddContent(2, ItemDiscountCalculationDescriptionCalc(ItemToEdit));
    }

    void RenderPriceCalculation(RenderTreeBuilder __builder3)
    {
        __builder3.AddContent(0, Loc.GetItemsPriceCalculation());
        __builder3.AddContent(1, ": ");
        __builder3.AddContent(2, ItemPriceCalculationDescriptionCalc(ItemToEdit));
    }

    void RenderResetButton(RenderTreeBuilder __builder3)
    {
        __builder3.OpenComponent<TelerikButton>(0);
        // Reset is enabled only when the price can be edited and the work order allows it.
        __builder3.AddComponentParameter(1, "Enabled", IsPriceEditable && WorkOrderAllow);
        // ResetPrices is called with the string "0". The argument is passed through as written.
        __builder3.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs e) => await ResetPrices("0")));
        __builder3.AddAttribute(3, "ChildContent", (RenderFragment)(__builder4 => __builder4.AddContent(0, Loc.GetItemsReset())));
        __builder3.CloseComponent();
    }

    #endregion Template
}
