/*
 * Looks up a single partner by registration number. Only the first item streamed by
 * GetPartnerByRegistrationNumber is looked at, and "not found" is returned as a successful Result
 * holding null, never as a failure. The query object carries the pre-processor's authorization
 * headers and URL to the service.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;

namespace miteRen.Core.Application.Client.Features.RPC.Vpi.Queries
{
	public class GetVPIRegistrationNumberQuery : AuthorizedRpcBase, IRequest<Result<VPIDto?>>
	{
		public string RegistrationNumber { get; set; } = string.Empty;
	}
	public class GetVPIRegistrationNumberQueryHandler : IRequestHandler<GetVPIRegistrationNumberQuery, Result<VPIDto?>>
	{
		public GetVPIRegistrationNumberQueryHandler(IVPIClientService vpiClientService) => VPIClientService = vpiClientService;
		public IVPIClientService VPIClientService { get; }

		public async Task<Result<VPIDto?>> Handle(GetVPIRegistrationNumberQuery request, CancellationToken cancellationToken)
		{
			// The loop returns on its first item, so any further items are ignored and the stream
			// is not read further.
			await foreach (var item in VPIClientService.GetPartnerByRegistrationNumber(request, null, null, cancellationToken))
			{
				// A null item, or one with a null or empty ID, is treated like no match.
				if (item == null || string.IsNullOrEmpty(item.ID))
				{
					return await Result<VPIDto?>.SuccessAsync(null);
				}
				return await Result<VPIDto?>.SuccessAsync(item);
			}
			// Reached only when the stream yields nothing.
			return await Result<VPIDto?>.SuccessAsync(null);
		}
	}
}
