/*
 * Defines ItemInfo, the per-line input (invoice item id, item code, forced price list, quantity)
 * that the price and special-offer queries carry. Also defines GetPriceInfoQuery, which asks for
 * PricelistResultDto results for a list of those lines on a given day.
 */
using miteRen.Common.DTOs;
using MediatR;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class ItemInfo
    { 
        public string InvoiceItemId { get; set; } = string.Empty;
        public string ItemCode { get; set; } = string.Empty;
        public string ForcedPriceList { get; set; } = string.Empty;
        public decimal Quantity { get; set; }
    }

    public class GetPriceInfoQuery : IRequest<Result<IEnumerable<PricelistResultDto>>>
    {
        public List<ItemInfo> Items { get; set; } = [];
        public string ForcedPricelistId { get; set; } = string.Empty;
        public string DefaultPricelistId { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to DateTime.Now at construction.
        /// </summary>
        public DateTime ForDay { get; set; } = DateTime.Now;

        public string? LegalPersonId {  get; set; }
        public   bool EnableLoyaltyCardPriceList { get; set; }
    }
}
