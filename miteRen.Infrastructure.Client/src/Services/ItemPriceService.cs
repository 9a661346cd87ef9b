/*
 * Looks up a selling price for one item in the local POS database, using the first inventory row
 * whose item code matches, mapped to a price list.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services
{
    public class ItemPriceService(IPosDbContextFactory dbContext, IMapper mapper) : IItemPriceService
    {
        private IPosDbContextFactory DbContext { get; } = dbContext;
        private IMapper Mapper { get; } = mapper;

        public PricelistResultDto GetPrice(string itemCode, string customerCode, string PricelistId)
        {
            // A new context is created on every call, and a null context makes the method return
            // null instead of throwing.
            var _dbContext = DbContext.CreateDbContext();
            if (_dbContext == null)
            {
                return null;
            }

            var pl = Mapper.Map<PriceListDto>(_dbContext.Inventory.Where(w => w.ItemCode == itemCode).FirstOrDefault());
            if (pl != null)
            {
                // The mapped price list's Items are searched again by item code. Discount is
                // always 0, and Price stays 0 unless a matching item supplies its SellingPrice.
                var plItem = pl.Items.Where(w => w.ItemCode == itemCode).FirstOrDefault();
                PricelistResultDto plReturn = new PricelistResultDto
                {
                    Discount = 0,
                    ItemCode = itemCode,
                    Price = 0,
                };

                if (plItem != null)
                {
                    plReturn.Price = plItem.SellingPrice;
                }

                return plReturn;
            }
            return null;
        }
    }
}
