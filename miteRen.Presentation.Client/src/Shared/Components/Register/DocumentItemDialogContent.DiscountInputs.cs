using System;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Inventory;
using miteRen.Common.DTOs.POS;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Device.Common.Extensions;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public partial class DocumentItemDialogContent<TItem, TCalculation> : DocumentItemBaseDialogContent<TItem, TCalculation>
        where TItem : DocumentItemDto
        where TCalculation : DocumentItemDto
    {
#if REPEAT_BUILT_FROM_DocumentItemDialogContent_razor // repeat: the build takes this member from DocumentItemDialogContent.razor.cs
        private const decimal MaxDiscountPercent = 100m;
#endif

        /// <summary>
        /// A voucher line, a line flagged against manual discount, a work order that forbids it, or
        /// a dialog-wide lock each turn this false. It then both disables typing and hides the
        /// keypad on every discount field, so the fields always agree.
        /// </summary>
        private bool DiscountInputEnabled =>
            ItemToEdit?.Type != "V" && !ItemToEdit.DisableManualDiscount && WorkOrderAllow && !DisableDiscountEditing;

        /// <summary>
        /// Renders the first discount percentage as a keypad input limited to 0–100 with two
        /// decimals. The entered value is written straight into ItemToEdit.DiscountPercent.
        /// </summary>
        private void RenderDiscount1Input(RenderTreeBuilder builder)
        {
            // The sequence numbers in each render method are fixed literals and are never shared
            // with another method. Blazor diffing matches frames by these numbers, so reusing a
            // range across methods would make it treat different inputs as the same component.
            builder.OpenComponent<SLabelNumericKeyPadInput>(157);
            builder.AddComponentParameter(158, "Label", Discount1Text);
            builder.AddComponentParameter(159, "Format", "0.00");
            builder.AddComponentParameter(160, "InputEnabled", DiscountInputEnabled);
            builder.AddComponentParameter(161, "KeyPadIsVisible", DiscountInputEnabled);
            builder.AddComponentParameter(162, "NumberOfDecimals", 2);
            // The bounds are passed as decimal? to match the nullable numeric type this input
            // works with. 100 is the ceiling, because a discount is a percentage of the line
            // value.
            builder.AddComponentParameter(163, "MinValue", (decimal?)0m);
            builder.AddComponentParameter(164, "MaxValue", (decimal?)MaxDiscountPercent);
            // The property name tells the shared handler which of the three discounts changed, so
            // it can recalculate only from that field.
            builder.AddComponentParameter(165, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, value => OnDiscountChanged(value, "DiscountPercent")));
            builder.AddComponentParameter(166, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, new Func<Task>(() => OnEnterKeyDown(CtrlDiscount))));
            // A zero delay reports each keystroke at once, so the recalculated final value follows
            // the input without lag.
            builder.AddComponentParameter(167, "DebouceDelay", 0);
            builder.AddComponentParameter(168, "ReadOnly", IsReadOnly);
            builder.AddComponentParameter(169, "Value", ItemToEdit.DiscountPercent);
            // Two-way binding is used. ValueChanged stores the value on the line, and
            // OnValueHasChanged above starts the recalculation.
            builder.AddComponentParameter(170, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => ItemToEdit.DiscountPercent = value));
            // The captured reference lets Enter handling and focus logic reach this input after
            // render.
            builder.AddComponentReferenceCapture(171, component => CtrlDiscount = (SLabelNumericKeyPadInput)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the second discount percentage with the same limits as the first, bound to
        /// DiscountPercent2.
        /// </summary>
        private void RenderDiscount2Input(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SLabelNumericKeyPadInput>(177);
            builder.AddComponentParameter(178, "Label", Discount2Text);
            builder.AddComponentParameter(179, "Format", "0.00");
            builder.AddComponentParameter(180, "InputEnabled", DiscountInputEnabled);
            builder.AddComponentParameter(181, "KeyPadIsVisible", DiscountInputEnabled);
            builder.AddComponentParameter(182, "NumberOfDecimals", 2);
            builder.AddComponentParameter(183, "MinValue", (decimal?)0m);
            builder.AddComponentParameter(184, "MaxValue", (decimal?)MaxDiscountPercent);
            builder.AddComponentParameter(185, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, value => OnDiscountChanged(value, "DiscountPercent2")));
            builder.AddComponentParameter(186, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, new Func<Task>(() => OnEnterKeyDown(CtrlDiscount))));
            builder.AddComponentParameter(187, "DebouceDelay", 0);
            builder.AddComponentParameter(188, "ReadOnly", IsReadOnly);
            builder.AddComponentParameter(189, "Value", ItemToEdit.DiscountPercent2);
            builder.AddComponentParameter(190, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => ItemToEdit.DiscountPercent2 = value));
            builder.AddComponentReferenceCapture(191, component => CtrlDiscount2 = (SLabelNumericKeyPadInput)component);
            builder.CloseComponent();
        }

#if REPEAT_BUILT_FROM_DocumentItemDialogContent_razor // repeat: the build takes this member from DocumentItemDialogContent.razor.cs
        /// <summary>
        /// The final value is computed from quantity, price and discounts, so it is shown but never
        /// typed. Input and keypad are both forced off here, whatever DiscountInputEnabled says.
        /// </summary>
        private void RenderFinalValueInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SLabelNumericKeyPadInput>(198);
            builder.AddComponentParameter(199, "Label", Loc.GetItemsFinalValue());
            builder.AddComponentParameter(200, "Format", "0.00");
            builder.AddComponentParameter(201, "NumberOfDecimals", 2);
            builder.AddComponentParameter(202, "InputEnabled", false);
            builder.AddComponentParameter(203, "KeyPadIsVisible", false);
            builder.AddComponentParameter(204, "Value", ItemToEdit.Value);
            // The change callback is still wired so that any value pushed into this field goes
            // through the common recalculation.
            builder.AddComponentParameter(205, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, new Action<decimal?>(OnValuesChanged)));
            builder.AddComponentParameter(206, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, new Func<Task>(() => OnEnterKeyDown(CtrlFinalValue))));
            builder.AddComponentParameter(207, "ReadOnly", IsReadOnly);
            builder.AddComponentReferenceCapture(208, component => CtrlFinalValue = (SLabelNumericKeyPadInput)component);
            builder.CloseComponent();
        }
#endif

        /// <summary>
        /// Variant of the first discount input for the alternate layout. Its sequence range 213–227
        /// is its own, so switching layouts replaces the component instead of reusing state from
        /// the other layout. It captures into the same CtrlDiscount field.
        /// </summary>
        private void RenderDiscount1InputAlternate(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SLabelNumericKeyPadInput>(213);
            builder.AddComponentParameter(214, "Label", Discount1Text);
            builder.AddComponentParameter(215, "Format", "0.00");
            builder.AddComponentParameter(216, "InputEnabled", DiscountInputEnabled);
            builder.AddComponentParameter(217, "KeyPadIsVisible", DiscountInputEnabled);
            builder.AddComponentParameter(218, "NumberOfDecimals", 2);
            builder.AddComponentParameter(219, "MinValue", (decimal?)0m);
            builder.AddComponentParameter(220, "MaxValue", (decimal?)MaxDiscountPercent);
            builder.AddComponentParameter(221, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, value => OnDiscountChanged(value, "DiscountPercent")));
            builder.AddComponentParameter(222, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, new Func<Task>(() => OnEnterKeyDown(CtrlDiscount))));
            builder.AddComponentParameter(223, "DebouceDelay", 0);
            builder.AddComponentParameter(224, "ReadOnly", IsReadOnly);
            builder.AddComponentParameter(225, "Value", ItemToEdit.DiscountPercent);
            builder.AddComponentParameter(226, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => ItemToEdit.DiscountPercent = value));
            builder.AddComponentReferenceCapture(227, component => CtrlDiscount = (SLabelNumericKeyPadInput)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Alternate-layout variant of the second discount input. It uses its own sequence range
        /// and captures into CtrlDiscount2.
        /// </summary>
        private void RenderDiscount2InputAlternate(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SLabelNumericKeyPadInput>(233);
            builder.AddComponentParameter(234, "Label", Discount2Text);
            builder.AddComponentParameter(235, "Format", "0.00");
            builder.AddComponentParameter(236, "InputEnabled", DiscountInputEnabled);
            builder.AddComponentParameter(237, "KeyPadIsVisible", DiscountInputEnabled);
            builder.AddComponentParameter(238, "NumberOfDecimals", 2);
            builder.AddComponentParameter(239, "MinValue", (decimal?)0m);
            builder.AddComponentParameter(240, "MaxValue", (decimal?)MaxDiscountPercent);
            builder.AddComponentParameter(241, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, value => OnDiscountChanged(value, "DiscountPercent2")));
            builder.AddComponentParameter(242, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, new Func<Task>(() => OnEnterKeyDown(CtrlDiscount))));
            builder.AddComponentParameter(243, "DebouceDelay", 0);
            builder.AddComponentParameter(244, "ReadOnly", IsReadOnly);
            builder.AddComponentParameter(245, "Value", ItemToEdit.DiscountPercent2);
            builder.AddComponentParameter(246, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => ItemToEdit.DiscountPercent2 = value));
            builder.AddComponentReferenceCapture(247, component => CtrlDiscount2 = (SLabelNumericKeyPadInput)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the third discount percentage, bound to DiscountPercent3. It follows the same
        /// 0–100 and enablement rules as the other two.
        /// </summary>
        private void RenderDiscount3Input(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SLabelNumericKeyPadInput>(253);
            builder.AddComponentParameter(254, "Label", Discount3Text);
            builder.AddComponentParameter(255, "Format", "0.00");
            builder.AddComponentParameter(256, "InputEnabled", DiscountInputEnabled);
            builder.AddComponentParameter(257, "KeyPadIsVisible", DiscountInputEnabled);
            builder.AddComponentParameter(258, "NumberOfDecimals", 2);
            builder.AddComponentParameter(259, "MinValue", (decimal?)0m);
            builder.AddComponentParameter(260, "MaxValue", (decimal?)MaxDiscountPercent);
            builder.AddComponentParameter(261, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, value => OnDiscountChanged(value, "DiscountPercent3")));
            builder.AddComponentParameter(262, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, new Func<Task>(() => OnEnterKeyDown(CtrlDiscount))));
            builder.AddComponentParameter(263, "DebouceDelay", 0);
            builder.AddComponentParameter(264, "ReadOnly", IsReadOnly);
            builder.AddComponentParameter(265, "Value", ItemToEdit.DiscountPercent3);
            builder.AddComponentParameter(266, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => ItemToEdit.DiscountPercent3 = value));
            builder.AddComponentReferenceCapture(267, component => CtrlDiscount3 = (SLabelNumericKeyPadInput)component);
            builder.CloseComponent();
        }
    }
}
