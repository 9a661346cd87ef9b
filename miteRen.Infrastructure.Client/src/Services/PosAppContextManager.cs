/*
 * Holds the selected POS device in memory and fetches the client id through a MediatR query.
 * SwitchContextTo replaces the device and completes at once with true; passing null clears the
 * context.
 */
using MediatR;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Services
{
    public class PosAppContextManager : IPosAppContextManager
    {
        public IMediator Mediator { get; }

        PosDeviceConfigurationItemDto? _currentDevice;

        public PosAppContextManager(IMediator mediator)
        {
            Mediator = mediator;
        }

        public async Task<string> GetClientId()
        {
            var query = new GetClientIdQuery();
            var result = await Mediator.Send(query);

            // A null Data in the query result becomes an empty string, so callers never receive
            // null.
            return result.Data ?? "";
        }

        public PosDeviceConfigurationItemDto? CurrentPosDevice => _currentDevice;

        public Task<bool> SwitchContextTo(PosDeviceConfigurationItemDto? posDevice)
        {
            _currentDevice = posDevice;

            return Task.FromResult(true);
        }
    }
}
