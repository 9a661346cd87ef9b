/*
 * Collects every VPIDto that IVPIClientService.GetPartner streams for a GetVPITaxQuery into a list
 * and returns it as a success Result. The service is injected directly rather than taken from a
 * scope. Null items are not filtered, and exceptions from the stream propagate to the caller.
 */
using miteRen.Common.DTOs;
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Vpi.Queries;

    public class GetVPITaxQueryHandler : IRequestHandler<GetVPITaxQuery, Result<List<VPIDto>>>
    {
        public IVPIClientService VPIClientService { get; }

        /// <summary>
        /// The parameter is named itemService but holds the IVPIClientService.
        /// </summary>
        public GetVPITaxQueryHandler(IVPIClientService itemService)
        {
            VPIClientService = itemService;
        }

        public async Task<Result<List<VPIDto>>> Handle(GetVPITaxQuery request, CancellationToken cancellationToken)
        {
            List<VPIDto> items = new List<VPIDto>();
            var result = VPIClientService.GetPartner(request, cancellationToken: cancellationToken);

            // Every item is added as is, with no null check, unlike the legal person handlers.
            await foreach (var item in result)
            {
                items.Add(item);
            }

            return await Result<List<VPIDto>>.SuccessAsync(items);

        }
    }
