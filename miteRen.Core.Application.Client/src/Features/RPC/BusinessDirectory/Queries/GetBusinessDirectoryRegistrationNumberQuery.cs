/*
 * Defines the registration number lookup and a handler that returns at most one partner from the
 * service stream, turning any exception into a failed Result.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.BusinessDirectory.Queries;

public class GetBusinessDirectoryRegistrationNumberQuery : AuthorizedRpcBase, IRequest<Result<BusinessDirectoryDto>>
{
    public string RegistrationNumber { get; set; } = string.Empty;
}

public class GetBusinessDirectoryRegistrationNumberQueryHandler(
    IBusinessDirectoryClientService vpiClientService) : IRequestHandler<GetBusinessDirectoryRegistrationNumberQuery, Result<BusinessDirectoryDto>>
{
    public IBusinessDirectoryClientService VPIClientService { get; } = vpiClientService;

    public async Task<Result<BusinessDirectoryDto>> Handle(GetBusinessDirectoryRegistrationNumberQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var companies = VPIClientService.GetPartnerByRegistrationNumber(request, null, null, cancellationToken);
            // Only the first streamed item is examined: both branches return on the first
            // iteration, so any further items are never read.
            await foreach (var company in companies)
            {
                // A null item or one with an empty ID counts as not found and gives Success with a
                // null value. An empty stream gives the same result after the loop.
                if (company is null || string.IsNullOrEmpty(company.ID))
                {
                    return Result<BusinessDirectoryDto>.Success(null);
                }
                return Result<BusinessDirectoryDto>.Success(company);
            }

            return Result<BusinessDirectoryDto>.Success(null);
        }
        catch (Exception ex)
        {
            return Result<BusinessDirectoryDto>.Failure(ex);
        }
    }
}
