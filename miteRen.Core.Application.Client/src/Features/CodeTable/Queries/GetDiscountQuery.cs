/*
 * Looks up discounts for a set of items. The request carries an optional legal person id, the
 * items and a discount mode, and the handler passes the whole request to
 * IPricelistService.GetDiscount. Each returned entry is copied into a PricelistResultDto and the
 * list is returned in a success Result. Any exception raised on the way is returned as a failure
 * Result instead of being thrown.
 */
namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    using miteRen.Common.DTOs;
    using miteRen.Common.Models;
    using miteRen.Core.Application.Client.Services;
    using Microsoft.Extensions.DependencyInjection;

    public class GetDiscountQuery : IRequest<Result<IEnumerable<PricelistResultDto>>>
    {
        public string? LegalPersonId { get; set; }

        /// <summary>
        /// Starts as an empty array, so it is never null unless a caller sets it to null.
        /// </summary>
        public IEnumerable<ItemInfo> Items { get; set; } = Array.Empty<ItemInfo>();

        public int DiscountMode { get; set; } = 0;
    }

    public class GetDiscountQueryHandler : IRequestHandler<GetDiscountQuery, Result<IEnumerable<PricelistResultDto>>>
    {
        public GetDiscountQueryHandler(IServiceScopeFactory serviceScopeFactory) =>
            this.ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<IEnumerable<PricelistResultDto>>> Handle(GetDiscountQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // The scope is disposed when Handle returns, so the service resolved from it must
                // not be used after this method ends.
                using var serviceScope = this.ServiceScopeFactory.CreateScope();
                var pricelistService = serviceScope.ServiceProvider.GetRequiredService<IPricelistService>();

                var results = new List<PricelistResultDto>();

                // ToList runs the query here, inside the try and before the scope is disposed, so
                // errors raised while enumerating become a failure Result.
                var infos = pricelistService.GetDiscount(request, cancellationToken)
                                            .ToList();
                foreach (var info in infos)
                {
                    // Only ItemCode and Discount are carried over to the result.
                    results.Add(new PricelistResultDto { ItemCode = info.ItemCode, Discount = info.Discount });
                }

                return await Result<IEnumerable<PricelistResultDto>>.SuccessAsync(results);
            }
            catch (Exception e)
            {
                // Only the exception message is returned; an OperationCanceledException from the
                // token also ends up here.
                return await Result<IEnumerable<PricelistResultDto>>.FailureAsync(e.Message);
            }
        }
    }
}
