using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Services.Item;

public partial class PricelistService
{
    /// <summary>
    /// A cached price list with the rows of the given item codes that are valid on forDate, keyed
    /// by item code. A forced list marks its rows with its id in ForcedPriceList.
    /// </summary>
    private PriceListExt CreatePriceListExt(PriceList pricelist, bool isSpecialOffer, HashSet<string> itemCodes, DateTime forDate, string forcedPriceList = "")
    {
        var pricelistExt = new PriceListExt
        {
            Id = pricelist.Id,
            Name = pricelist.Name,
            DiscountsToZero = pricelist.DiscountsToZero,
            StartDate = pricelist.StartDate,
            EndDate = pricelist.EndDate,
            IsSpecialOffer = isSpecialOffer
        };

        var items = Mapper.Map<List<PriceListItemDto>>(
            itemCodes.SelectMany(itemCode => DbQueryPricelistItemByPriceListAndItemLookup![(pricelist.Id, itemCode)]).ToList());
        items.ForEach(item => item.ForcedPriceList = forcedPriceList);

        pricelistExt.CreatItemsMap(items, forDate);
        return pricelistExt;
    }
}
