/*
 * Defines the name lookup query and a handler that hands back the service's async stream of
 * partners without enumerating it.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.BusinessDirectory.Queries;

public class GetBusinessDirectoryNameQuery : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<BusinessDirectoryDto>>>
{
    public string Name { get; set; } = string.Empty;
}

public class GetBusinessDirectoryNameQueryHandler(IBusinessDirectoryClientService vpiClientService) : IRequestHandler<GetBusinessDirectoryNameQuery, Result<IAsyncEnumerable<BusinessDirectoryDto>>>
{
    public IBusinessDirectoryClientService VPIClientService { get; } = vpiClientService;

    public Task<Result<IAsyncEnumerable<BusinessDirectoryDto>>> Handle(GetBusinessDirectoryNameQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // Only the call that creates the stream is guarded. If the enumerable is produced
            // lazily, errors raised while the caller enumerates it later bypass this catch and the
            // Failure result.
            var companies = VPIClientService.GetPartnerByName(request, null, null, cancellationToken);
            return Task.FromResult(Result<IAsyncEnumerable<BusinessDirectoryDto>>.Success(companies));
        }
        catch (Exception ex)
        {
            return Task.FromResult(Result<IAsyncEnumerable<BusinessDirectoryDto>>.Failure(ex));
        }
    }
}
