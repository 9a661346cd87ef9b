/*
 * Shows an item's name above a numeric keypad input and lets a dialog read and check the price
 * entered there. The input's ValueChanged writes each edit back into Value, which is what
 * GetComponentData returns and IsValid checks. IsValid reports the first failed limit in a message
 * box from the injected dialog service, with the limit formatted to two decimals. Pressing Enter
 * in the input triggers the cascaded dialog's submit button, and the input is focused after its
 * first render.
 */
using System;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Common.UI.Shared.Components.KeyPad;

using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;

using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class ItemPriceDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
    {
        [CascadingParameter]
        public SDialogInstance DialogInstance { get; set; }

        [Inject]
        private ISDialogService DialogService { get; set; }

        [Inject]
        private CommonLocalizer CommonLoc { get; set; }

        [Inject]
        private ClientLocalizer Loc { get; set; }

        /// <summary>
        /// Set by the reference capture while rendering, and used only to move focus after the
        /// first render.
        /// </summary>
        private SNumericKeyPadInput ctrlPrice;

        [Parameter]
        public string ItemId { get; set; } = string.Empty;

        [Parameter]
        public string ItemName { get; set; } = string.Empty;

        [Parameter]
        public decimal? Value { get; set; }

        /// <summary>
        /// Defaults to zero, so a negative price fails IsValid unless the caller passes null or a
        /// lower bound.
        /// </summary>
        [Parameter]
        public decimal? MinValue { get; set; } = 0.0m;

        [Parameter]
        public decimal? MaxValue { get; set; }

        [Parameter]
        public int NumberOfDecimals { get; set; } = 2;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikGridLayout>(0);
            // A single column, so the name and the input stack vertically.
            builder.AddAttribute(1, "GridLayoutColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridLayoutColumn>(2);
                columns.CloseComponent();
            }));
            // Two fixed row heights: 30px for the item name and 40px for the input below it.
            builder.AddAttribute(3, "GridLayoutRows", (RenderFragment)(rows =>
            {
                rows.OpenComponent<GridLayoutRow>(4);
                rows.AddComponentParameter(5, "Height", "30px");
                rows.CloseComponent();
                rows.OpenComponent<GridLayoutRow>(7);
                rows.AddComponentParameter(8, "Height", "40px");
                rows.CloseComponent();
            }));
            builder.AddAttribute(9, "GridLayoutItems", (RenderFragment)(items =>
            {
                items.OpenComponent<GridLayoutItem>(10);
                items.AddAttribute(11, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(12, "span");
                    content.AddAttribute(13, "class", "priceItemName");
                    content.AddContent(14, ItemName);
                    content.CloseElement();
                }));
                items.CloseComponent();

                items.OpenComponent<GridLayoutItem>(16);
                items.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<SNumericKeyPadInput>(18);
                    content.AddComponentParameter(19, "Format", "C");
                    content.AddComponentParameter(20, "NumberOfDecimals", NumberOfDecimals);
                    content.AddComponentParameter(21, "Placeholder", Loc.GetDialogsItemPricePlaceHolder());
                    // The input gets a fixed lower bound of zero, whatever MinValue is; only
                    // IsValid reads MinValue.
                    content.AddComponentParameter(22, "MinValue", (decimal?)0m);
                    content.AddComponentParameter(23, "MaxValue", MaxValue);
                    content.AddComponentParameter(24, "AfterRenderAsync", new Func<bool, Task>(InputAfterRenderAsync));
                    content.AddComponentParameter(25, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, OnEnterKeyDown));
                    content.AddComponentParameter(26, "DebouceDelay", 0);
                    content.AddComponentParameter(27, "Value", Value);
                    // Writes each reported value back into Value, the field that GetComponentData
                    // and IsValid read.
                    content.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => { Value = value; }));
                    content.AddComponentReferenceCapture(29, component => ctrlPrice = (SNumericKeyPadInput)component);
                    content.CloseComponent();
                }));
                items.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(31, @"<style>
    .priceItemName {
        font-weight: 500;
    }
</style>");
        }

        /// <summary>
        /// Returns the current Value boxed as object, so a null Value gives a null result.
        /// </summary>
        public async Task<object> GetComponentData()
        {
            return await Task.FromResult(Value);
        }

        /// <summary>
        /// Checks run in a fixed order: the absolute size limit, then MaxValue, then MinValue. Only
        /// the first failure is shown, and it returns false.
        /// </summary>
        public async Task<bool> IsValid()
        {
            // A null Value counts as zero here. For example, 12,000,000 fails even when MaxValue
            // is 20,000,000, and -12,000,000 fails too because of Math.Abs.
            if (Math.Abs(Value ?? 0m) > 10000000m)
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextDataValidation(),
                                  CommonLoc.GetCommonTextMaxValueError(10000000m.ToString("0.00")),
                                  CommonLoc.GetButtonsbtnOk());
                return false;
            }

            // A comparison with a null Value is false, so null passes both this check and the
            // MinValue check. With MaxValue 50, a Value of 50.01 fails and 50 passes.
            if (MaxValue.HasValue && Value > MaxValue)
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextDataValidation(),
                                  CommonLoc.GetCommonTextMaxValueError(MaxValue.Value.ToString("0.00")),
                                  CommonLoc.GetButtonsbtnOk());
                return false;
            }

            // With the default MinValue of 0, a Value of -5 passes the size check, skips the max
            // check and fails here, with the limit shown as 0.00.
            if (MinValue.HasValue && Value < MinValue)
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextDataValidation(),
                                  CommonLoc.GetCommonTextMinValueError(MinValue.Value.ToString("0.00")),
                                  CommonLoc.GetButtonsbtnOk());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lets Enter submit the dialog. Without a cascaded SDialogInstance it does nothing and
        /// returns a completed task.
        /// </summary>
        protected Task OnEnterKeyDown(object args)
        {
            return DialogInstance?.ExecuteSubmitButton() ?? Task.CompletedTask;
        }

        /// <summary>
        /// Passed to the input as its AfterRenderAsync callback, so firstRender refers to the
        /// input's own renders. On the first one it waits 10 ms and then focuses the input. The
        /// null check covers a reference that has not been captured.
        /// </summary>
        protected async Task InputAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
                if (ctrlPrice is not null)
                {
                    await Task.Delay(10);
                    await ctrlPrice.FocusAsync();
                }
        }
    }
}
