/*
 * Passes an authorized query to the auth client service's GetCompatibilityInfo and returns the
 * boolean it gives as the data of a successful Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

public class GetCompatibilityQuery : AuthorizedRpcBase, IRequest<Result<bool>>
{

}
public class GetCompatibilityQueryHandler : IRequestHandler<GetCompatibilityQuery, Result<bool>>
{
    public GetCompatibilityQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(GetCompatibilityQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            {
                // Unlike the other handlers in this feature, this one resolves IAuthClientService,
                // not the device configuration service.
                var service = scope.ServiceProvider.GetRequiredService<IAuthClientService>();
                var data = await service.GetCompatibilityInfo(request, cancellationToken);
                // A false answer still counts as success; only an exception gives a failed Result,
                // carrying its message.
                return await Result<bool>.SuccessAsync(data);
            }
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
