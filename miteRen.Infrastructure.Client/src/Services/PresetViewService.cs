/*
 * Loads every preset view row from the database and maps the list to DTOs with AutoMapper, using a
 * context that lives only for the call.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services
{
    public class PresetViewService : IPresetViewService
    {
        public IPosDbContextFactory DbFactory { get; }
        public IMapper Mapper { get; }

        public PresetViewService(IPosDbContextFactory dbFactory, IMapper mapper)
        {
            DbFactory = dbFactory;
            Mapper = mapper;
        }

        public async Task<List<PresetViewDto>> GetItems(GetPresetViewsQuery query, CancellationToken cancellationToken = default)
        {
            var db = await DbFactory.CreateDbContextAsync();

            try
            {
                var presetViews = new List<PresetViewDto>();

                // No filtering or paging is applied, so the result grows with the table; the token
                // can cancel the load.
                var presetviews = await db.PresetView.ToListAsync(cancellationToken);
                presetViews = Mapper.Map<List<PresetViewDto>>(presetviews);

                return presetViews;
            }
            finally
            {
                // Disposed in finally, so the context is released even if loading or mapping
                // throws.
                if (db != null) await db.DisposeAsync();
            }
        }
    }
}
