/*
 * Fetches the country list from ICountryService in a short-lived DI scope and turns the outcome,
 * list or exception, into a Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetCountriesQuery : IRequest<Result<List<CountryDto>>>
    {
    }

    public class GetCountriesQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetCountriesQuery, Result<List<CountryDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;
        public async Task<Result<List<CountryDto>>> Handle(GetCountriesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Unlike the streaming handlers, the list is fully awaited before this scope is
                // disposed at the end of the try block, so the scope can end with Handle.
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<ICountryService>();
                var result = await service.GetCountries(request, cancellationToken);
                return await Result<List<CountryDto>>.SuccessAsync(result);
            }
            catch (Exception ex)
            {
                // Any exception, including an OperationCanceledException from the token, becomes a
                // failure Result carrying only the message; type and stack trace are dropped.
                return await Result<List<CountryDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
