/*
 * Renders the markup for the base registration logic: a heading and a subheading, then a Telerik
 * form bound to the inherited Model with text boxes for Url and ServerId, validated by data
 * annotations. A valid submit runs the base HandleValidSubmit and an invalid one runs
 * HandleInvalidSubmit, so all registration work stays in the base class. On mobile platforms the
 * button area also shows a QR scan button ahead of the submit button.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Presentation.Client.Services;
using System;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Startup.DeviceRegistration
{
    public class DeviceRegistration : BaseDeviceRegistration
    {
        /// <summary>
        /// Added without a value to every element rendered here, including the raw br markup.
        /// </summary>
        private const string ScopeAttribute = "b-y4dj5uz10q";
        /// <summary>
        /// Shared by both the QR button and the submit button.
        /// </summary>
        private const string SubmitButtonClass = "deviceRegSubmitBtn";

        [Inject] private LayoutService LayoutService { get; set; } = null!;
        [Inject] private ClientLocalizer Loc { get; set; } = null!;

        /// <summary>
        /// Sequence numbers are fixed constants at each call site, because the builder compares
        /// frames by them. Each nested fragment numbers its own frames from 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "deviceRegFormContainer");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "h3");
            builder.AddAttribute(4, ScopeAttribute);
            builder.AddContent(5, Loc.GetDeviceRegistrationInsertCode());
            builder.CloseElement();

            builder.OpenElement(7, "h6");
            builder.AddAttribute(8, ScopeAttribute);
            builder.AddContent(9, Loc.GetDeviceRegistrationInsertCodeForConnection());
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "deviceRegForm");
            builder.AddAttribute(13, ScopeAttribute);

            builder.OpenComponent<TelerikForm>(14);
            // Passes the same Model instance the text boxes write into, so validation sees the
            // typed values.
            builder.AddComponentParameter(15, "Model", Model);
            // Wraps the parameterless base handlers; the EditContext supplied by the form is
            // dropped.
            builder.AddComponentParameter(16, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            builder.AddComponentParameter(17, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleInvalidSubmit));
            builder.AddAttribute(18, "FormValidation", (RenderFragment)(validation =>
            {
                validation.OpenComponent<DataAnnotationsValidator>(0);
                validation.CloseComponent();
            }));
            builder.AddAttribute(20, "FormItems", (RenderFragment)(items =>
            {
                items.OpenComponent<FormItem>(0);
                // Must match a property name on Model for the form item to bind.
                items.AddComponentParameter(1, "Field", "Url");
                items.AddAttribute(2, "Template", (RenderFragment)(template =>
                {
                    template.OpenComponent<TelerikTextBox>(0);
                    template.AddComponentParameter(1, "Placeholder", Loc.GetDeviceRegistrationServerLocation());
                    template.AddComponentParameter(2, "Value", Model.Url);
                    template.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Url = value));
                    // Value, ValueChanged and ValueExpression together give two-way binding, and
                    // the expression tells validation which field this is.
                    template.AddComponentParameter(4, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => Model.Url));
                    template.CloseComponent();

                    template.OpenComponent<TelerikValidationMessage<string>>(5);
                    // Must point at the same property as the text box, or the message will not
                    // show that field's errors.
                    template.AddComponentParameter(6, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => Model.Url));
                    template.CloseComponent();
                }));
                items.CloseComponent();

                // Numbering continues from 3 in the same builder, so the two form items never
                // share sequence numbers.
                items.OpenComponent<FormItem>(3);
                items.AddComponentParameter(4, "Field", "ServerId");
                items.AddAttribute(5, "Template", (RenderFragment)(template =>
                {
                    template.OpenComponent<TelerikTextBox>(0);
                    template.AddComponentParameter(1, "Placeholder", Loc.GetDeviceRegistrationInstallationCode());
                    template.AddComponentParameter(2, "Value", Model.ServerId);
                    template.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.ServerId = value));
                    template.AddComponentParameter(4, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => Model.ServerId));
                    template.CloseComponent();

                    template.OpenComponent<TelerikValidationMessage<string>>(5);
                    template.AddComponentParameter(6, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => Model.ServerId));
                    template.CloseComponent();
                }));
                items.CloseComponent();
            }));
            // The method group is passed as the form's button fragment.
            builder.AddAttribute(44, "FormButtons", (RenderFragment)RenderFormButtons);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderFormButtons(RenderTreeBuilder builder)
        {
            // A null service, or IsMobile not being true, counts as a non-mobile layout.
            bool isMobileLayout = LayoutService?.IsMobile == true;

            // The platform check decides whether the QR button exists at all; the layout check
            // only adds a line break after it.
            if (MobileHelper.IsMobile)
            {
                builder.OpenComponent<SWhiteButton>(0);
                builder.AddComponentParameter(1, "Class", SubmitButtonClass);
                // A click only requests camera permission through the base class.
                builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnQRScanClicked));
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, Loc.GetDeviceRegistrationScanQR())));
                builder.CloseComponent();

                if (isMobileLayout)
                {
                    builder.AddMarkupContent(4, $"<br {ScopeAttribute}>");
                }
            }

            builder.OpenComponent<SPrimaryButton>(5);
            builder.AddComponentParameter(6, "Class", SubmitButtonClass);
            // A submit type makes a click run form validation and then OnValidSubmit or
            // OnInvalidSubmit.
            builder.AddComponentParameter(7, "ButtonType", "submit");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(0, Loc.GetDeviceRegistrationConnect())));
            builder.CloseComponent();
        }
    }
}
