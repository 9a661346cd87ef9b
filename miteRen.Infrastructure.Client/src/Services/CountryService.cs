/*
 * Looks up countries as CountryDto, by abbreviation, by code, or as the whole list. Every method
 * opens and disposes its own database context, reads without tracking, and projects rows straight
 * to the DTO.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services;

public class CountryService : ICountryService
{
    public CountryService(IPosDbContextFactory dbFactory, IMapper mapper)
    {
        DbFactory = dbFactory;
        Mapper = mapper;
    }

    public IPosDbContextFactory DbFactory { get; }
    public IMapper Mapper { get; }

    public async Task<CountryDto?> GetCountry(GetCountryByAbbreviationQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // The filter runs after ProjectTo on the DTO's Abbreviation. A missing abbreviation gives
        // null, and if several rows share it, the first one returned wins.
        return await dbContext.Countries
            .AsNoTracking()
            .ProjectTo<CountryDto>(Mapper.ConfigurationProvider)
            .FirstOrDefaultAsync(w => w.Abbreviation == query.Abbreviation, cancellationToken);
    }

    public async Task<CountryDto?> GetCountry(GetCountryByIdQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // The query's Id is compared with the DTO's Code. SingleOrDefault returns null when no row
        // matches and throws InvalidOperationException when more than one does.
        return await dbContext.Countries
            .AsNoTracking()
            .ProjectTo<CountryDto>(Mapper.ConfigurationProvider)
            .SingleOrDefaultAsync(w => w.Code == query.Id, cancellationToken);
    }
    
    public async Task<List<CountryDto>> GetCountries(GetCountriesQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // The query argument is ignored, and every country is returned unfiltered. An empty table
        // yields an empty list, not null.
        return await dbContext.Countries
            .AsNoTracking()
            .ProjectTo<CountryDto>(Mapper.ConfigurationProvider)
            .ToListAsync(cancellationToken);
    }
}
