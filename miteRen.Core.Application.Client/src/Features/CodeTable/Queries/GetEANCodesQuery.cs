/*
 * Returns the EAN codes from IEANService, resolved from a DI scope that is created and disposed
 * inside each Handle call. The results are listed before the scope ends and are wrapped in a
 * success Result. Any thrown exception is turned into a failure Result with its message.
 */
namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    using miteRen.Common.DTOs;
    using miteRen.Common.Models;
    using miteRen.Core.Application.Client.Features.CodeTable.Services;
    using Microsoft.Extensions.DependencyInjection;

    /// <summary>
    /// Has no fields, so every request asks for the same set of codes.
    /// </summary>
    public class GetEANCodesQuery : IRequest<Result<IEnumerable<EANCodeDto>>>
    {
    }

    public class GetEANCodesQueryHandler : IRequestHandler<GetEANCodesQuery, Result<IEnumerable<EANCodeDto>>>
    {
        public GetEANCodesQueryHandler(IServiceScopeFactory serviceScopeFactory) =>
            this.ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<IEnumerable<EANCodeDto>>> Handle(GetEANCodesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var serviceScope = this.ServiceScopeFactory.CreateScope();
                var eanService = serviceScope.ServiceProvider.GetRequiredService<IEANService>();

                // ToList forces the query to run before the scope is disposed.
                var codes = eanService.GetEANCodes(request, cancellationToken).ToList();

                return await Result<IEnumerable<EANCodeDto>>.SuccessAsync(codes);
            }
            catch (Exception e)
            {
                return await Result<IEnumerable<EANCodeDto>>.FailureAsync(e.Message);
            }
        }
    }
}
