/*
 * Answers pricing questions for items: price lists, prices, discounts, special offer discounts,
 * price segments, and combined price and discount info, plus a reload of the underlying data. Most
 * lookups are synchronous; only price segments stream asynchronously.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IPricelistService
    {
        IEnumerable<PriceListDto> GetPricelist(GetPricelistQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// Keys are (ItemCode, ForcedPriceList) tuples, so one item can appear once per forced
        /// price list: for example, item "1001" under "PL1" and "PL2" gives two entries, read with
        /// prices[("1001", "PL2")].
        /// </summary>
        Dictionary<(string ItemCode, string ForcedPriceList), PriceInfoForItemDto> GetPrices(GetPriceInfoQuery query, CancellationToken cancellationToken = default);
        IEnumerable<DiscountInfoForItemDto> GetDiscount(GetDiscountQuery query, CancellationToken cancellationToken = default);
        IEnumerable<SpecialOfferDiscountInfoForItemDto> GetSpecialOfferDiscount(GetSpecialOfferDiscountQuery query, CancellationToken cancellationToken = default);

        IAsyncEnumerable<PriceSegmentDto> GetPriceSegments(GetPriceSegmentsQuery query, CancellationToken cancellationToken = default);

        IEnumerable<PriceAndDiscountInfoForItemDto> GetPricesAndDiscounts(GetPriceAndDiscountInfoQuery query, CancellationToken cancellationToken = default);

        Task ReloadData(bool overrideExisting = false);
    }
}
