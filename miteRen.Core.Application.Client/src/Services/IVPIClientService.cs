/*
 * Searches partners in four ways (tax number, transaction account, name or registration number),
 * each streaming VPIDto results. Username and password are optional and default to null. The token
 * comes last, so callers passing it without credentials must name the argument.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Vpi.Queries;
using System.Collections.Generic;
using System.Threading;

namespace miteRen.Core.Application.Client.Services
{
    public interface IVPIClientService
    {
        IAsyncEnumerable<VPIDto> GetPartner(GetVPITaxQuery query, string username=null, string password=null,CancellationToken cancellationToken = default);
        IAsyncEnumerable<VPIDto> GetPartnerByTransactionAccount(GetVPIAccQuery query, string username = null, string password = null, CancellationToken cancellationToken = default);
        IAsyncEnumerable<VPIDto> GetPartnerByName(GetVPINameQuery query, string username = null, string password = null, CancellationToken cancellationToken = default);
        IAsyncEnumerable<VPIDto> GetPartnerByRegistrationNumber(GetVPIRegistrationNumberQuery query, string username=null,string password=null, CancellationToken cancellationToken = default);



    }
}
