/*
 * Handles the account lookup query by draining the business directory service's async stream of
 * partners matched by transaction account. The partners are collected into a list and returned as
 * a successful Result.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.Vpi.Queries;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.BusinessDirectory.Queries;

public class GetBusinessDirectoryAccQueryHandler(IBusinessDirectoryClientService vpiClientService) : IRequestHandler<GetBusinessDirectoryAccQuery, Result<List<BusinessDirectoryDto>>>
{
    public IBusinessDirectoryClientService VPIClientService { get; } = vpiClientService;

    public async Task<Result<List<BusinessDirectoryDto>>> Handle(GetBusinessDirectoryAccQuery request, CancellationToken cancellationToken)
    {
        var items = new List<BusinessDirectoryDto>();
        // There is no try/catch, so errors from the stream reach the caller instead of becoming a
        // failed Result. When nothing matches, the result is an empty list.
        await foreach (var item in VPIClientService.GetPartnerByTransactionAccount(request, null, null, cancellationToken))
        {
            items.Add(item);
        }

        return Result<List<BusinessDirectoryDto>>.Success(items);
    }
}
