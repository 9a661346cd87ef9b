/*
 * A MediatR query with no inputs, and a handler that asks the POS hardware configuration service
 * whether drawer support is available. The handler opens its own DI scope on each call, so scoped
 * services are resolved fresh and disposed when the using block ends.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries;

public class GetDrawerSupportQuery : IRequest<Result<bool>>;

public class GetDrawerSupportQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetDrawerSupportQuery, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(GetDrawerSupportQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
                bool support = await service.GetDrawerSupport(request, cancellationToken);
                return await Result<bool>.SuccessAsync(support);
            }
        }
        catch (Exception ex)
        {
            // Only the outer exception message is kept, whereas the RPC auth handlers prefer an
            // inner exception's message.
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
