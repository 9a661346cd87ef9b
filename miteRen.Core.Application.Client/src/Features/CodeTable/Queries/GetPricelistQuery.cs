/*
 * GetPricelistQuery selects price lists through an include-items flag, a forced list, a legal
 * person and item-code filters. Its handler resolves IPricelistService in a per-request DI scope,
 * materializes the returned sequence, and wraps it in a Result.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetPricelistQuery : IRequest<Result<IEnumerable<PriceListDto>>>
    {
        /// <summary>
        /// IncludeItems defaults to true, and FilterItemCodes defaults to an empty list rather than
        /// null.
        /// </summary>
        public bool IncludeItems { get; set; } = true;
        public string? ForcedPriceList { get; set; }
        public string? LegalPersonId { get; set; }
        public List<string> FilterItemCodes { get; set; } = [];
    }

    public class GetPricelistQueryHandler : IRequestHandler<GetPricelistQuery, Result<IEnumerable<PriceListDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetPricelistQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<Result<IEnumerable<PriceListDto>>> Handle(GetPricelistQuery request, CancellationToken cancellationToken)
        {
            using var scope = ServiceScopeFactory.CreateScope();

            try
            {
                var service = scope.ServiceProvider.GetRequiredService<IPricelistService>();
                // ToList forces enumeration inside the try and before the scope is disposed, so
                // errors raised by a lazy sequence also become a failure Result.
                var list = service.GetPricelist(request, cancellationToken).ToList();

                return await Result<IEnumerable<PriceListDto>>.SuccessAsync(list);
            }
            catch (Exception ex)
            {
                // The failure keeps only the exception message.
                return await Result<IEnumerable<PriceListDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
