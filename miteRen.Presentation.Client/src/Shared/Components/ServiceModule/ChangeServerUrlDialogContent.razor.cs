/*
 * Shows the server URLs already registered in the POS device configurations as read-only text,
 * next to an editable box for a new URL, and hands the typed URL back through GetComponentData. On
 * initialisation it sends a GetConfigurationsQuery through MediatR and joins the distinct URLs
 * into ExistingUrl. The render tree binds the two text boxes to ExistingUrl and NewUrl. NewUrl
 * starts empty and changes only as the user types, so a caller that reads the component data
 * before any input gets an empty string.
 */
namespace miteRen.Presentation.Client.Shared.Components.ServiceModule
{
    using GeneratedLocalization.miteRen.Infrastructure.Client;
    using MediatR;
    using Microsoft.AspNetCore.Components;
    using miteRen.Common.Interfaces;
    using miteRen.Common.Models;
    using miteRen.Common.Models.PosDeviceConfiguration;
    using miteRen.Common.UI.Shared.Components.Controls;
    using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
    using miteRen.Core.Application.Client.Services;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public class ChangeServerUrlDialogContent : ComponentBase, IComponentDataProvider
    {
        [Inject]
        private IPosDeviceConfigurationService PosDeviceConfigurationService { get; set; } = default!;

        [Inject]
        private IMediator Mediator { get; set; } = default!;

        [Inject]
        private ClientLocalizer Loc { get; set; } = default!;

        /// <summary>
        /// Semicolon-separated list of distinct registered URLs; stays empty when the configuration
        /// query fails or returns no data.
        /// </summary>
        private string ExistingUrl { get; set; } = string.Empty;

        private string NewUrl { get; set; } = string.Empty;

        /// <summary>
        /// Each sequence number is a fixed position that Blazor's diff uses to match frames between
        /// renders, so the numbers must stay unique and in source order.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "label");
            __builder.AddContent(1, Loc.GetAdminPanelServiceModuleActionsChangeUrlExistingURL(Array.Empty<object>()));
            __builder.CloseElement();
            __builder.AddMarkupContent(2, "\r\n");
            __builder.OpenComponent<STextBox>(3);
            // The box is disabled, so the existing URLs are display-only even though a
            // ValueChanged callback is wired.
            __builder.AddComponentParameter(4, "Enabled", (object)false);
            __builder.AddComponentParameter(5, "Value", (object)(global::System.String)(ExistingUrl));
            __builder.AddComponentParameter(6, "ValueChanged", (object)global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>((object)this, (global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<string>((object)this, __value => ExistingUrl = __value, ExistingUrl))));
            __builder.CloseComponent();
            __builder.AddMarkupContent(7, "\r\n");
            __builder.OpenElement(8, "label");
            __builder.AddContent(9, Loc.GetAdminPanelServiceModuleActionsChangeUrlNewURL(Array.Empty<object>()));
            __builder.CloseElement();
            __builder.AddMarkupContent(10, "\r\n");
            __builder.OpenComponent<STextBox>(11);
            __builder.AddComponentParameter(12, "Value", (object)(global::System.String)(NewUrl));
            // Two-way binding: every edit writes back to NewUrl, which GetComponentData returns.
            __builder.AddComponentParameter(13, "ValueChanged", (object)global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>((object)this, (global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<string>((object)this, __value => NewUrl = __value, NewUrl))));
            __builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            var request = new GetConfigurationsQuery();
            var configResult = await Mediator.Send(request);

            if (configResult.Succeeded && configResult.Data != null)
            {
                // Example: items with URLs A, A and B give the list A, B, which is stored as
                // "A;B".
                var existingUrls = configResult.Data.RegisteredItems
                    .DistinctBy(d => d.Url)
                    .Select(s => s.Url).ToList();

                ExistingUrl = string.Join(";", existingUrls);
            }
        }
        public async Task<object?> GetComponentData()
        {
            return await Task.FromResult(NewUrl);
        }
    }
}
