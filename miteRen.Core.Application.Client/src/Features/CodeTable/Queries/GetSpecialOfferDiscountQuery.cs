/*
 * MediatR request for special-offer discounts on a set of ItemInfo lines, optionally tied to a
 * legal person, answered by PricelistResultDto entries.
 */
using miteRen.Common.DTOs;
using MediatR;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetSpecialOfferDiscountQuery : IRequest<Result<IEnumerable<PricelistResultDto>>>
    {
        public IEnumerable<ItemInfo> Items { get; set; } = Array.Empty<ItemInfo>();
        public string? LegalPersonId {  get; set; }
    }
}
