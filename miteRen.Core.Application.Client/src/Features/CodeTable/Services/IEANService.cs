/*
 * Defines three lookups, for EAN codes, their configurations and PLU codes; each takes a query
 * object and an optional cancellation token and returns an IEnumerable that callers enumerate
 * synchronously.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using System.Collections.Generic;
using System.Threading;

namespace miteRen.Core.Application.Client.Features.CodeTable.Services
{
    public interface IEANService
    {
        IEnumerable<EANCodeDto> GetEANCodes(GetEANCodesQuery query, CancellationToken cancellationToken = default);
        IEnumerable<EANCodeConfigDto> GetEANCodeConfigurations(GetEANCodeConfigsQuery query, CancellationToken cancellationToken = default);
        IEnumerable<PLUCodeDto> GetPLUCodes(GetPLUCodesQuery query, CancellationToken cancellationToken = default);
    }
}
