/*
 * MediatR request carrying ItemInfo lines and pricing context for a combined price-and-discount
 * lookup, answered by a Result of PriceAndDiscountResultDto entries.
 */
using miteRen.Common.DTOs;
using MediatR;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetPriceAndDiscountInfoQuery : IRequest<Result<IEnumerable<PriceAndDiscountResultDto>>>
    {
        public List<ItemInfo> Items { get; set; } = [];

        public string ForcedPricelistId { get; set; } = string.Empty;
        public string DefaultPricelistId { get; set; } = string.Empty;
        /// <summary>
        /// Takes local time at the moment the query object is constructed, not when it is handled.
        /// </summary>
        public DateTime ForDay { get; set; } = DateTime.Now;

        public int DiscountMode { get; set; } = 0;

        public string? LegalPersonId { get; set; }
        public string? GroupDiscount { get; set; }
        public bool EnableLoyaltyCardPriceList { get; set; }
        public bool PreferDiscountsFromCodeTable { get; set; }
    }
}
