/*
 * Lets a dialog collect a quantity through a numeric keypad input. OnInitialized copies the
 * Quantity and NumberOfDecimals parameters into a private ItemQuantityModel once. After that,
 * rendering and edits work only on that model, and GetComponentData returns that same instance.
 * Pressing Enter submits the cascaded dialog, and the input is focused after its first render.
 */
using System;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class ItemQuantityDialogContent : ComponentBase, IComponentDataProvider
    {
        [CascadingParameter]
        public SDialogInstance DialogInstance { get; set; }

        /// <summary>
        /// Created with the component, so GetComponentData never returns null, even before any
        /// edit.
        /// </summary>
        private ItemQuantityModel Model { get; set; } = new ItemQuantityModel();

        [Inject]
        private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }

        [Parameter]
        public decimal? Quantity { get; set; }

        [Parameter]
        public int NumberOfDecimals { get; set; }

        private SNumericKeyPadInput ctrlRef;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SNumericKeyPadInput>(0);
            builder.AddComponentParameter(1, "DebouceDelay", 0);
            builder.AddComponentParameter(2, "Placeholder", Loc.GetDialogsItemQuantityQuantity());
            // Reads the model rather than the parameter, so a later NumberOfDecimals change from
            // the parent does not reach the input.
            builder.AddComponentParameter(3, "NumberOfDecimals", Model.NumberOfDecimals);
            builder.AddComponentParameter(4, "AfterRenderAsync", new Func<bool, Task>(InputAfterRenderAsync));
            builder.AddComponentParameter(5, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, OnEnterKeyDown));
            builder.AddComponentParameter(6, "Value", Model.Quantity);
            // Each edit updates the shared model, which the caller later reads through
            // GetComponentData.
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => { Model.Quantity = value; }));
            builder.AddComponentReferenceCapture(8, component => ctrlRef = (SNumericKeyPadInput)component);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Runs once per component instance, so these copies are the only way parameter values
            // reach the model.
            Model.Quantity = Quantity;
            Model.NumberOfDecimals = NumberOfDecimals;
        }

        public async Task<object> GetComponentData()
        {
            // Returns the model itself, so the caller sees Quantity as last edited, which can be
            // null.
            return await Task.FromResult(Model);
        }

        /// <summary>
        /// Focuses the input once, 10 ms after the input's first render, provided its reference has
        /// been captured.
        /// </summary>
        protected async Task InputAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
                if (ctrlRef is not null)
                {
                    await Task.Delay(10);
                    await ctrlRef.FocusAsync();
                }
        }

        /// <summary>
        /// Enter triggers the dialog's submit button, or does nothing when no dialog instance is
        /// cascaded.
        /// </summary>
        protected Task OnEnterKeyDown(object args)
        {
            return DialogInstance?.ExecuteSubmitButton() ?? Task.CompletedTask;
        }
    }
}
