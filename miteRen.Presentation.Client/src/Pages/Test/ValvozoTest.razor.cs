/*
 * Blazor test page that sends client requests through MediatR. On init, it fetches a client ID and
 * puts it in both the registration and login fields. Its handlers send a device-registration
 * command and a login query, each built from the page's fields. A login that returns data stores
 * the API key as token and re-renders.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.RPC.Auth.Commands;
using miteRen.Core.Application.Client.Features.RPC.Auth.Queries;

namespace miteRen.Presentation.Client.Pages.Test
{
    public partial class ValvozoTest
    {
        [Inject]
        private IMediator Mediator { get; set; }

        private string clientId { get; set; } = string.Empty;
        private string serverId { get; set; } = string.Empty;

        private string businessPremiseId { get; set; } = string.Empty;
        private string clientLoginId { get; set; } = string.Empty;
        private string companyId { get; set; } = string.Empty;
        private string electronicDeviceId { get; set; } = string.Empty;
        private string token { get; set; } = string.Empty;

        protected override async Task OnInitializedAsync()
        {
            clientId = await GetClientId();
            // The same query is sent a second time to seed the login client ID, rather than
            // copying clientId.
            clientLoginId = await GetClientId();
        }

        private async Task<string> GetClientId()
        {
            GetClientIdQuery query = new GetClientIdQuery();
            var result = await Mediator.Send(query);

            // A null Data yields an empty string, keeping both ID fields non-null.
            return result.Data ?? "";
        }

        private async void TestRegister()
        {
            RegisterDeviceCommand command = new RegisterDeviceCommand()
            {
                ServerID = this.serverId,
                ClientID = clientId
            };

            var result = await Mediator.Send(command);

            var ok = result.Data;
        }

        private async void TestLogin()
        {
            GetLoginQuery query = new GetLoginQuery()
            {
                BusinessPremiseID = this.businessPremiseId,
                ClientID = this.clientLoginId,
                CompanyID = this.companyId,
                ElectronicDeviceID = this.electronicDeviceId
            };

            var response = await Mediator.Send(query);

            // Only a non-null response carrying data updates the token; otherwise the page state
            // is left unchanged.
            if (response != null && response.Data != null)
            {
                var data = response.Data;
                this.token = data.APIKey;

                // Requests a re-render through the component's dispatcher after token changes.
                await InvokeAsync(StateHasChanged);
            }
        }

    }
}
