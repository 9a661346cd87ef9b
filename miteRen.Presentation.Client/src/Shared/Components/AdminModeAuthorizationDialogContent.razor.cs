/*
 * Renders a password text box for a dialog and reports whether the typed text passes
 * SupportPassword.IsValid. A caller using the IComponentDataValidator side calls IsValid, which
 * stores the result and re-renders so an error line appears when the check failed.
 * GetComponentData runs the same check and hands back the boolean, not the password. After the
 * first render the box is focused after a short wait.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using miteRen.Common.Interfaces;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.Dialog;
using Microsoft.AspNetCore.Components;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components
{
    public class AdminModeAuthorizationDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
    {
        [Inject]
        private ClientLocalizer Loc { get; set; } = null!;

        private string Password { get; set; } = string.Empty;

        /// <summary>
        /// Stays null until IsValid runs, so the error line is hidden when the dialog opens and
        /// shows only after a failed check.
        /// </summary>
        private bool? IsPasswordCorrect { get; set; }

        private STextBox TextBox { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<STextBox>(0);
            builder.AddComponentParameter(1, "PlaceHolder", Loc.GetAdminPanelPassword());
            builder.AddComponentParameter(2, "PasswordMode", true);
            builder.AddComponentParameter(3, "Value", Password);
            // Each edit writes back into Password, so later checks see the current text.
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Password = value));
            builder.AddComponentReferenceCapture(5, component => TextBox = (STextBox)component);
            builder.CloseComponent();

            // Comparing with false keeps the error hidden while the value is still null.
            if (IsPasswordCorrect == false)
            {
                builder.OpenElement(6, "span");
                builder.AddAttribute(7, "class", "Error");
                builder.AddContent(8, Loc.GetAdminPanelPasswordIncorrect());
                builder.CloseElement();
            }

            builder.AddMarkupContent(9, "<style>\r\n    .Error {\r\n        color: red;\r\n        font-weight: 500;\r\n    }\r\n</style>");
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                // Focus Textbox
                await Task.Delay(50);
                // TextBox can still be null if the reference was not captured, in which case the
                // completed task stands in and nothing is focused.
                await (TextBox?.Focus() ?? Task.CompletedTask);
            }
        }

        public async Task<object> GetComponentData()
        {
            // The result is a boxed bool, for example true for a valid entry, never the password
            // text itself.
            return await Task.FromResult(SupportPassword.IsValid(Password));
        }

        public async Task<bool> IsValid()
        {
            IsPasswordCorrect = SupportPassword.IsValid(Password);
            // Marshals the re-render onto the component's dispatcher so the error line appears or
            // disappears to match the stored result.
            await InvokeAsync(StateHasChanged);
            return IsPasswordCorrect.GetValueOrDefault();
        }
    }
}
