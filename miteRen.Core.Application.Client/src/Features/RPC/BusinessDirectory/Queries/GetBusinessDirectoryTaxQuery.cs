/*
 * Defines a query holding a list of tax numbers, and a handler that collects every partner the
 * service streams back for it into a successful Result.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.BusinessDirectory.Queries;

public class GetBusinessDirectoryTaxQuery : AuthorizedRpcBase, IRequest<Result<List<BusinessDirectoryDto>>>
{
    public List<string> TaxNumbers { get; set; } = [];
}

public class GetBusinessDirectoryTaxQueryHandler(IBusinessDirectoryClientService itemService) : IRequestHandler<GetBusinessDirectoryTaxQuery, Result<List<BusinessDirectoryDto>>>
{
    public IBusinessDirectoryClientService VPIClientService { get; } = itemService;

    public async Task<Result<List<BusinessDirectoryDto>>> Handle(GetBusinessDirectoryTaxQuery request, CancellationToken cancellationToken)
    {
        var items = new List<BusinessDirectoryDto>();
        // There is no try/catch, so streaming errors propagate to the caller. An empty TaxNumbers
        // list is passed to the service unchanged.
        await foreach (var item in VPIClientService.GetPartner(request, null, null, cancellationToken))
        {
            items.Add(item);
        }

        return Result<List<BusinessDirectoryDto>>.Success(items);
    }
}
