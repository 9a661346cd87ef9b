/*
 * Looks up partners by transaction account. The handler reads the async stream from
 * GetPartnerByTransactionAccount into a list and returns it as a successful Result. The query
 * object itself is passed to the service, so the headers and URL set by the authorization
 * pre-processor go with the call.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;

namespace miteRen.Core.Application.Client.Features.RPC.Vpi.Queries
{
	public class GetVPIAccQuery : AuthorizedRpcBase, IRequest<Result<List<VPIDto>>>
	{
		public string Account { get; set; } = string.Empty;
	}
	public class GetVPIAccQueryHandler : IRequestHandler<GetVPIAccQuery, Result<List<VPIDto>>>
	{
		public IVPIClientService VPIClientService { get; }

		public GetVPIAccQueryHandler(IVPIClientService vpiClientService)
		{
			VPIClientService = vpiClientService;
		}

		public async Task<Result<List<VPIDto>>> Handle(GetVPIAccQuery request, CancellationToken cancellationToken)
		{
			List<VPIDto> items = new();
			// An empty stream gives a successful Result with an empty list; exceptions thrown
			// while streaming are passed on to the caller and are not wrapped in a failed Result.
			await foreach (var item in VPIClientService.GetPartnerByTransactionAccount(request, null, null, cancellationToken))
			{
				items.Add(item);
			}
			return await Result<List<VPIDto>>.SuccessAsync(items);
		}
	}
}
