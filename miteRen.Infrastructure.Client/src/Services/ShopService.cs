using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Shop.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using Result = miteRen.Common.Models.Result;

namespace miteRen.Infrastructure.Client.Services;

/// <summary>
/// Serves the shop list by opening a context from the factory for each call and mapping each Shops
/// row to a ShopDto.
/// </summary>
public class ShopService : IShopService
{
    public ShopService(IPosDbContextFactory dbFactory, IMapper mapper)
    {
        DbFactory = dbFactory;
        Mapper = mapper;
    }

    public IPosDbContextFactory DbFactory { get; }
    public IMapper Mapper { get; }

    public async Task<Result<List<ShopDto>>> GetShops(GetShopsQuery request, CancellationToken cancellationToken = default)
    {
        // Each call gets its own context, which is disposed asynchronously when the method
        // returns, so no tracked state carries over between calls.
        await using var context = await DbFactory.CreateDbContextAsync();
        // ProjectTo turns the AutoMapper configuration into the query's select, so only the
        // ShopDto fields are read.
        var shops = await context.Shops.ProjectTo<ShopDto>(Mapper.ConfigurationProvider).ToListAsync(cancellationToken);
        // An empty table yields Success with an empty list.
        return Result<List<ShopDto>>.Success(shops);
    }
}
