/*
 * Looks up partners by name. The handler collects every item streamed by GetPartnerByName into a
 * list and returns it as a successful Result. The query object is handed to the service, so the
 * authorization headers and URL set by the pre-processor go with it.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;

namespace miteRen.Core.Application.Client.Features.RPC.Vpi.Queries
{
	public class GetVPINameQuery : AuthorizedRpcBase, IRequest<Result<List<VPIDto>>>
	{
		public string Name { get; set; } = string.Empty;
	}
	public class GetVPINameQueryHandler : IRequestHandler<GetVPINameQuery, Result<List<VPIDto>>>
	{
		public IVPIClientService VPIClientService { get; }

		public GetVPINameQueryHandler(IVPIClientService vpiClientService)
		{
			VPIClientService = vpiClientService;
		}

		public async Task<Result<List<VPIDto>>> Handle(GetVPINameQuery request, CancellationToken cancellationToken)
		{
			List<VPIDto> items = new();
			// No results give a successful Result with an empty list; a fault during streaming is
			// thrown and not turned into a failed Result.
			await foreach (var item in VPIClientService.GetPartnerByName(request, null, null, cancellationToken))
			{
				items.Add(item);
			}
			return await Result<List<VPIDto>>.SuccessAsync(items);
		}
	}
}
