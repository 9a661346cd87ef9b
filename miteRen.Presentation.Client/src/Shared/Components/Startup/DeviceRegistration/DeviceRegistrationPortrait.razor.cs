/*
 * Hands this view's SFlexibleDialog to the injected FlexibleDialogService once, after the view
 * first renders.
 */
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Presentation.Client.Services;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components.Startup.DeviceRegistration
{
    public partial class DeviceRegistrationPortrait
    {
        private SFlexibleDialog FlexibleDialog { get; set; }

        /// <summary>
        /// A Blazor component reference is only set after the markup has rendered, so registration
        /// must happen here. The firstRender check limits it to one call, and the null check skips
        /// registration if the dialog was not rendered.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            if (firstRender && FlexibleDialog != null)
            {
                PortraitDialogService.RegisterHost(FlexibleDialog);
            }
        }

        [Inject]
        private FlexibleDialogService PortraitDialogService { get; set; }

        [Inject]
        private LayoutService LayoutService { get; set; }

        [Inject]
        private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }
    }
}
