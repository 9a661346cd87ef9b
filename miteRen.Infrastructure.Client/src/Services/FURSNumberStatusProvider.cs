/*
 * Reads the saved FURS number status and the highest local invoice number for the POS device held
 * by the app context. Both queries key on that device's business premise and electronic device,
 * and return empty results (null or 0) when there is no context or no current device. The saved
 * status is kept as JSON in the Parameter table, and it only counts for the current year.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services;

public class FURSNumberStatusProvider : IFURSNumberStatusProvider
{
    /// <summary>
    /// nameof gives the DTO's type name as a string, so the parameter row's Name must match that
    /// type name exactly.
    /// </summary>
    private const string _paramName = nameof(FURSNumberStatusDto);

    public FURSNumberStatusProvider(IPosAppContext appContext, PosDbContext context)
    {
        AppContext = appContext;
        Context = context;
    }

    public IPosAppContext AppContext { get; }
    public PosDbContext Context { get; }

    public async Task<FURSNumberStatusDto?> GetFURSNumberStatus()
    {
        var device = AppContext.CurrentPosDevice;

        if (!AppContext.HasContext || device is null)
        {
            return null;
        }

        // Get the saved parameter for this POS device
        var json = await Context.Parameter
            .AsNoTracking()
            .Where(
                w => w.Name == _paramName &&
                     w.CompanyId == device.CompanyID &&
                     w.BuisnessPremiseId == device.BusinessPremiseID &&
                     w.ElectronicDeviceId == device.ElectronicDeviceID
            )
            .Select(s => s.Value)
            .FirstOrDefaultAsync();

        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }
        
        // A stored value that is the JSON literal null deserializes to null and is handled below,
        // while malformed JSON makes the serializer throw.
        var savedStatus = JsonSerializer.Deserialize<FURSNumberStatusDto>(json);
        
        if (savedStatus is null)
        {
            return null;
        }

        var currentYear = DateTime.Now.Year;

        // A status saved in an earlier year is treated as absent, so callers get null just as if
        // no parameter existed. For example, a status whose LastInvoiceYear is one less than the
        // current year is discarded.
        return savedStatus.LastInvoiceYear >= currentYear ? savedStatus : null;
    }

    public async Task<int> GetLastLocalFURSNumber()
    {
        var device = AppContext.CurrentPosDevice;
        if (!AppContext.HasContext || device is null)
            return 0;

        // The year comes from the local clock, the same as in the status check above.
        var currentYear = DateTime.Now.Year;

        // Latest FURS sequence for this POS device in current year
        var maxInvoiceNumber = await Context.Invoices
            .AsNoTracking()
            .Where(w =>
                w.Year == currentYear &&
                w.BusinessPremiseId == device.BusinessPremiseID &&
                w.ElectronicDeviceId == device.ElectronicDeviceID &&
                w.DocumentStatus == DocumentStatus.Completed)
            .MaxAsync(o => o.InvoiceNumber);

        // InvoiceNumber is nullable, so an empty set gives null instead of throwing, and a device
        // with no invoices this year returns 0.
        return maxInvoiceNumber ?? 0;
    }
}
