/*
 * Fetches the EAN code configurations through IEANService, resolved from a new DI scope for each
 * call. The list is built before the scope closes and is returned in a success Result. Any
 * exception becomes a failure Result that holds only its message.
 */
namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    using miteRen.Common.DTOs;
    using miteRen.Common.Models;
    using miteRen.Core.Application.Client.Features.CodeTable.Services;
    using Microsoft.Extensions.DependencyInjection;

    /// <summary>
    /// Has no properties; sending it asks for the configurations with no filter.
    /// </summary>
    public class GetEANCodeConfigsQuery : IRequest<Result<IEnumerable<EANCodeConfigDto>>>
    {
    }

    public class GetEANCodeConfigsQueryHandler : IRequestHandler<GetEANCodeConfigsQuery, Result<IEnumerable<EANCodeConfigDto>>>
    {
        public GetEANCodeConfigsQueryHandler(IServiceScopeFactory serviceScopeFactory) =>
            this.ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<IEnumerable<EANCodeConfigDto>>> Handle(GetEANCodeConfigsQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var serviceScope = this.ServiceScopeFactory.CreateScope();
                var eanService = serviceScope.ServiceProvider.GetRequiredService<IEANService>();

                // The empty request is passed on, and ToList runs the query while the scope is
                // still alive.
                var configs = eanService.GetEANCodeConfigurations(request, cancellationToken).ToList();

                return await Result<IEnumerable<EANCodeConfigDto>>.SuccessAsync(configs);
            }
            catch (Exception e)
            {
                // Cancellation through the token is also reported here as a failure.
                return await Result<IEnumerable<EANCodeConfigDto>>.FailureAsync(e.Message);
            }
        }
    }
}
