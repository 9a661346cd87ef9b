/*
 * Looks up the inventory record for one item code and maps it to InventoryDto through AutoMapper.
 */
using AutoMapper;
using miteRen.Common.DTOs.Inventory;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using miteRen.Infrastructure.Client.Persistence.App;
using System.Linq;

namespace miteRen.Infrastructure.Client.Services
{
    public class InventoryService : IInventoryService
    {
        public InventoryService(IPosDbContextFactory dbContext, IMapper mapper)
        {
            DbContext = dbContext;
            Mapper = mapper;
        }

        private IPosDbContextFactory DbContext { get; }
        private IMapper Mapper { get; }

        /// <summary>
        /// Each call gets a new context from the factory. A null context returns null, and when
        /// several rows share the ItemCode, only the first is used.
        /// </summary>
        public InventoryDto GetItemInventory(string itemCode)
        {
            var db = DbContext.CreateDbContext();
            if(db == null) return null;
            var result = Mapper.Map<InventoryDto>(db.Inventory.Where(w=>w.ItemCode == itemCode).FirstOrDefault());
            return result;
        }
    }
}
