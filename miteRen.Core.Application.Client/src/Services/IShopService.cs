/*
 * Returns the list of shops for a query, wrapped in a Result, so callers check the outcome before
 * reading the list.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Shop.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;



namespace miteRen.Core.Application.Client.Services
{


    public interface IShopService
    {
       
        Task<Result<List<ShopDto>>> GetShops(GetShopsQuery request, CancellationToken cancellationToken = default);


    }

}
