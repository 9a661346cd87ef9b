/*
 * Streams every item group from the local POS database as DTOs, one at a time, rather than loading
 * them into a list. The context stays open for the whole enumeration and is disposed when the
 * caller finishes or stops iterating.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using AutoMapper.QueryableExtensions;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services.Item;

public class ItemGroupService(IPosDbContextFactory dbFactory, IMapper mapper) : IItemGroupService
{
    public IPosDbContextFactory DbFactory { get; } = dbFactory;
    public IMapper Mapper { get; } = mapper;

    public async IAsyncEnumerable<ItemGroupDto> GetItems(GetItemGroupsQuery query,
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        await using var context = await DbFactory.CreateDbContextAsync(cancellationToken);
        // AsNoTracking and ProjectTo keep rows out of the change tracker and select only DTO
        // columns; the query runs only once the loop below starts.
        var brands = context.ItemGroups.AsNoTracking()
            .ProjectTo<ItemGroupDto>(Mapper.ConfigurationProvider)
            .AsAsyncEnumerable();
        await foreach (var brand in brands)
        {
            // Cancellation ends the stream quietly instead of throwing, so the caller simply
            // receives fewer groups.
            if (cancellationToken.IsCancellationRequested) break;
            yield return brand;
        }
    }
}
