/*
 * Looks up one country by its abbreviation through ICountryService, using a per-call DI scope, and
 * reports the outcome as a Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetCountryByAbbreviationQuery : IRequest<Result<CountryDto>>
    {
        /// <summary>
        /// Defaults to an empty string rather than null; what an empty or unknown abbreviation
        /// yields is decided by ICountryService.GetCountry.
        /// </summary>
        public string Abbreviation { get; set; } = string.Empty;
    }

    public class GetCountryByAbbreviationQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetCountryByAbbreviationQuery, Result<CountryDto>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;
        public async Task<Result<CountryDto>> Handle(GetCountryByAbbreviationQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<ICountryService>();
                // GetCountry is overloaded by request type; this call binds to the overload taking
                // GetCountryByAbbreviationQuery.
                var result = await service.GetCountry(request, cancellationToken);
                return await Result<CountryDto>.SuccessAsync(result);
            }
            catch (Exception ex)
            {
                // Only thrown exceptions become failures, keeping just the message; any value the
                // service returns, even null, is passed to SuccessAsync unchecked.
                return await Result<CountryDto>.FailureAsync(ex.Message);
            }
        }
    }
}
