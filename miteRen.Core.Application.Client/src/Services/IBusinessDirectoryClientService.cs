/*
 * Contract for looking up business partners in a business directory. A lookup can use the tax
 * query, a transaction account, a name or a registration number, and each lookup streams its
 * matches as an async sequence rather than returning one list.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.RPC.BusinessDirectory.Queries;
using miteRen.Core.Application.Client.Features.RPC.Vpi.Queries;

namespace miteRen.Core.Application.Client.Services;

public interface IBusinessDirectoryClientService
{
    /// <summary>
    /// Username and password default to null, so a caller may omit credentials on any lookup.
    /// Matches are read with await foreach, and the token can stop the enumeration early.
    /// </summary>
    IAsyncEnumerable<BusinessDirectoryDto> GetPartner(GetBusinessDirectoryTaxQuery query, string? username = null, string? password = null, CancellationToken cancellationToken = default);
    IAsyncEnumerable<BusinessDirectoryDto> GetPartnerByTransactionAccount(GetBusinessDirectoryAccQuery query, string? username = null, string? password = null, CancellationToken cancellationToken = default);
    IAsyncEnumerable<BusinessDirectoryDto> GetPartnerByName(GetBusinessDirectoryNameQuery query, string? username = null, string? password = null, CancellationToken cancellationToken = default);
    IAsyncEnumerable<BusinessDirectoryDto> GetPartnerByRegistrationNumber(GetBusinessDirectoryRegistrationNumberQuery query, string? username = null, string? password = null, CancellationToken cancellationToken = default);
}
