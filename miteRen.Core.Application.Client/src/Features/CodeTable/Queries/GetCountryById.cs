/*
 * Resolves ICountryService in its own DI scope to fetch a single country by id, and converts the
 * answer or any exception into a Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetCountryByIdQuery : IRequest<Result<CountryDto>>
    {
        /// <summary>
        /// Kept as a string rather than a parsed key; an empty id goes to the service unchanged.
        /// </summary>
        public string Id { get; set; } = string.Empty;
    }

    public class GetCountryByIdQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetCountryByIdQuery, Result<CountryDto>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<CountryDto>> Handle(GetCountryByIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<ICountryService>();
                // Binds to the GetCountry overload taking GetCountryByIdQuery, separate from the
                // abbreviation lookup.
                var result = await service.GetCountry(request, cancellationToken);

                return await Result<CountryDto>.SuccessAsync(result);
            }
            catch (Exception ex)
            {
                // The exception message is the only detail kept in the failure Result.
                return await Result<CountryDto>.FailureAsync(ex.Message);
            }
        }
    }
}
