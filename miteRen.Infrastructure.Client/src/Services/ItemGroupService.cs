/*
 * Reads active item groups from the POS database, ordered by name, and returns them mapped to
 * ItemGroupDto as a lazily enumerated sequence.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services;

public class ItemGroupService : IItemGroupService
{
    public ItemGroupService(IPosDbContextFactory dbFactory, IMapper mapper)
    {
        DbFactory = dbFactory;
        Mapper = mapper;
    }

    public IPosDbContextFactory DbFactory { get; }
    public IMapper Mapper { get; }

    public IEnumerable<ItemGroupDto> GetItems(GetItemGroupsQuery query, CancellationToken cancellationToken = default)
    {
        // Because this is an iterator, the context is created only when enumeration starts and
        // stays open until it ends or is abandoned, so the query can run while results stream.
        using var db = DbFactory.CreateDbContext();

        IQueryable<ItemGroup> itemGroupQuery = db.ItemGroups
                                                 .Where(g => g.Active == true)
                                                 .OrderBy(g => g.Name);

        // Deleted groups are excluded only for scale-software requests; otherwise active groups
        // marked deleted are still returned.
        if (query.InScaleSoftware)
        {
            itemGroupQuery = itemGroupQuery.Where(g => g.Deleted == false);
        }

        using IEnumerator<ItemGroupDto> enumerator = Mapper.Map<IEnumerable<ItemGroupDto>>(itemGroupQuery).GetEnumerator();

        while (enumerator.MoveNext())
            yield return enumerator.Current;
    }
}
