/*
 * Maps VAT rates from the injected PosDbContext to VatItemRateDto: either all rates, or the single
 * rate of an item that applies on a given date.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;

namespace miteRen.Infrastructure.Client.Services;

public class VATRateProvider(IMapper mapper, PosDbContext context) : IVATRateProvider
{
    private IMapper Mapper { get; } = mapper;
    private PosDbContext Context { get; } = context;

    public async Task<VatItemRateDto?> GetVATRate(string Id, DateTime Date)
    {
        // Picks the latest StartDate not after Date, and undated rows also qualify. Example: with
        // starts D1 < D2, a Date between them returns the D1 rate, while a Date before D1 returns
        // an undated rate or null.
        var result = await Context.VatItemsRates
            .Where(w => w.VatItemId == Id && (w.StartDate == null || w.StartDate <= Date))
            .OrderByDescending(o => o.StartDate).FirstOrDefaultAsync();
        if (result != null)
        {
            return Mapper.Map<VatItemRateDto>(result);
        }
        return null;
    }

    public async Task<List<VatItemRateDto>> GetVATRates()
    {
        return Mapper.Map<List<VatItemRateDto>>(await Context.VatItemsRates.ToListAsync());
    }
}
