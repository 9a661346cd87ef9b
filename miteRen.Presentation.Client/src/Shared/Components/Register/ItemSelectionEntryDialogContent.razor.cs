/*
 * Collects quantity, price and discount for one item in a dialog. After the first render on
 * non-mobile, it selects the quantity input's text through JavaScript. GetComponentData returns
 * the bound Value. IsValid checks quantity first, then price and discount, and stops at the first
 * failing group with a message box and false.
 */
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Presentation.Client.Model.Register;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public partial class ItemSelectionEntryDialogContent : IComponentDataProvider, IComponentDataValidator
    {
        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private ISDialogService DialogService { get; set; }

        [Inject]
        private CommonLocalizer CommonLoc { get; set; }

        [Inject]
        private ClientLocalizer Loc { get; set; }

        [Parameter, EditorRequired]
        public ItemSelectionEntryModel Value { get; set; }

        [Parameter]
        public string ItemName { get; set; } = string.Empty;

        [Parameter]
        public bool PriceEditable { get; set; }

        [Parameter]
        public int PriceNumberOfDecimals { get; set; } = 2;

            /// <summary>
            /// Random per-instance prefix, so input ids differ between dialog instances;
            /// SelectInputText appends the field name to it.
            /// </summary>
            private string InputIdPrefix { get; } = $"item-selection-entry-{Guid.NewGuid():N}";

        [Parameter]
        public bool PriceRequired { get; set; }

        [Parameter]
        public int QuantityNumberOfDecimals { get; set; } = 2;

        [Parameter]
        public decimal MaxQuantity { get; set; } = 10000;

        /// <summary>
        /// Does nothing on mobile; otherwise calls the page's selectText with the composed element
        /// id, the checkActiveElement flag and 150.
        /// </summary>
        private Task SelectInputText(string fieldName, bool checkActiveElement = true)
        {
            if (MobileHelper.IsMobile)
            {
                return Task.CompletedTask;
            }

            return JS.InvokeVoidAsync("selectText", $"{InputIdPrefix}-{fieldName}", checkActiveElement, 150).AsTask();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender && !MobileHelper.IsMobile)
            {
                // Waits 100 ms, then selects the quantity text with checkActiveElement set to
                // false.
                await Task.Delay(100);
                await SelectInputText("quantity", false);
            }
        }

        public Task<object> GetComponentData()
        {
            return Task.FromResult<object>(Value);
        }

        public async Task<bool> IsValid()
        {
            // A null quantity gets the zero-quantity message like 0 does, since the lifted null >
            // MaxQuantity is false; with MaxQuantity 10000, a quantity of 10001 gets the
            // max-quantity message.
            if (Value.Quantity is null or <= 0 || Value.Quantity > MaxQuantity)
            {
                await DialogService.ShowMessageBox(Loc.GetExceptionQuantityError(), Value.Quantity > MaxQuantity ? Loc.GetExceptionQuantityErrorMessage(MaxQuantity) : Loc.GetInvoicesInvoiceQuantityZeroError());
                return false;
            }

            // Only a zero price with PriceRequired set gets its own message; a discount of 150 or
            // a negative price shows the generic validation text.
            if (Value.Price is null or < 0 or > 10000000 || (PriceRequired && Value.Price == 0) || Value.Discount is null or < 0 or > 100)
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextDataValidation(), PriceRequired && Value.Price == 0 ? Loc.GetInvoicesInvoicePriceZeroError() : CommonLoc.GetCommonTextDataValidation());
                return false;
            }

            return true;
        }
    }
}
