/*
 * Portrait version of the registered device list, which passes the selected configuration item to
 * the OnDeviceSelected callback when clicked.
 */
using MediatR;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Presentation.Client.Model;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Common.Localization;
using miteRen.Common.UI.Shared.Components.Card;
using miteRen.Common.UI.Shared.Components.Buttons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Shared.Components.Dialog;

namespace miteRen.Presentation.Client.Shared.Components.Startup.DeviceList
{
    public partial class PortraitRegisteredDeviceList
    {
        private PosDeviceConfigurationItemDto SelectedItem { get; set; }

        /// <summary>
        /// If no item is selected, the click finishes without calling the callback, so the parent
        /// only ever receives a non-null item.
        /// </summary>
        private Task OnClick()
        {
            if (SelectedItem != null)
                return OnDeviceSelected.InvokeAsync(SelectedItem);
            return Task.CompletedTask;
        }

        [Inject]
        private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer Loc { get; set; }
    }
}
