/*
 * Carries a list of tax numbers for an authorized partner query that returns a list of partner
 * records.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using MediatR;

namespace miteRen.Core.Application.Client.Features.RPC.Vpi.Queries
{
	public class GetVPITaxQuery : AuthorizedRpcBase, IRequest<Result<List<VPIDto>>>
	{
		public List<string> TaxNumbers { get; set; } = new List<string>();
	}
}
