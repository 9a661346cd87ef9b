/*
 * Sends a parameterless query through MediatR and answers with the client id from the device
 * configuration service, wrapped in a Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

public class GetClientIdQuery : IRequest<Result<string>>
{
}

public class GetClientIdQueryHandler : IRequestHandler<GetClientIdQuery, Result<string>>
{
    public GetClientIdQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<string>> Handle(GetClientIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // Resolving from a fresh scope gives the service its scoped dependencies; the using
            // declaration disposes the scope only after the awaited call has returned.
            using var scope = ServiceScopeFactory.CreateScope();
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();
                var id = await service.GetClientId(request, cancellationToken);
                return await Result<string>.SuccessAsync(id);
            }
        }
        catch (Exception ex)
        {
            // Any exception, including an unregistered service, becomes a failed Result carrying
            // the message.
            return await Result<string>.FailureAsync(ex.Message);
        }
    }
}
