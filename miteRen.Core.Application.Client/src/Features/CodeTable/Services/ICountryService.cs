using miteRen.Common.Localization;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.CodeTable.Services
{
    /// <summary>
    /// Lookup of countries from the code tables, either by abbreviation or by identifier.
    /// </summary>
    public interface ICountryService
    {
        /// <summary>
        /// Gets a country by its abbreviation.
        /// </summary>
        /// <param name="query">The query containing the abbreviation of the country to retrieve.</param>
        /// <param name="cancellationToken">The cancellation token to cancel the operation.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the retrieved country.</returns>
        Task<CountryDto> GetCountry(GetCountryByAbbreviationQuery query, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets a country by its identifier.
        /// </summary>
        /// <param name="query">The query containing the identifier of the country to retrieve.</param>
        /// <param name="cancellationToken">The cancellation token to cancel the operation.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the retrieved country.</returns>
        Task<CountryDto> GetCountry(GetCountryByIdQuery query, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets all countries.
        /// </summary>
        /// <param name="query">The query to retrieve all countries.</param>
        /// <param name="cancellationToken">The cancellation token to cancel the operation.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a list of all countries.</returns>
        Task<List<CountryDto>> GetCountries(GetCountriesQuery query, CancellationToken cancellationToken = default);
    }
}
