/*
 * Reads the company information for the current POS device's company from the Parameter table and
 * turns its JSON value into a CompanyInfoDto. The result is cached in static fields that every
 * instance shares. The method returns null when there is no app context, no current device or no
 * stored value.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.EntityFrameworkCore;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;
using System.Text.Json;

namespace miteRen.Infrastructure.Client.Services;

public class CompanyInfoProvider : ICompanyInfoProvider
{
    /// <summary>
    /// These fields are static, so one cache slot is shared by all instances and holds only the
    /// last company looked up.
    /// </summary>
    private static string? _cachedCompanyId;
    private static CompanyInfoDto? _cachedCompanyInfo;
    private const string _paramName = "CompanyInfoDto";

    public CompanyInfoProvider(IPosAppContext appContext, PosDbContext context, ClientLocalizer loc)
    {
        AppContext = appContext;
        Context = context;
        Loc = loc;
    }

    public IPosAppContext AppContext { get; }
    public PosDbContext Context { get; }
    private ClientLocalizer Loc { get; set; }

    public async Task<CompanyInfoDto?> GetCompanyInfo()
    {
        PosDeviceConfigurationItemDto? currentDevice = AppContext.CurrentPosDevice;
        if (!AppContext.HasContext || currentDevice == null) return null;

        var companyId = currentDevice.CompanyID;
        // A cache hit needs both a matching company ID and a non-null DTO. A cached null never
        // matches, so a company with no stored parameter is queried again on every call.
        if (_cachedCompanyId == companyId && _cachedCompanyInfo != null) return _cachedCompanyInfo;

        var companyInfosJson = await Context.Parameter.AsNoTracking()
            .Where(w => w.Name == _paramName && w.CompanyId == currentDevice.CompanyID)
            .Select(s => s.Value)
            .FirstOrDefaultAsync();

        if (string.IsNullOrEmpty(companyInfosJson))
        {
            _cachedCompanyId = companyId;
            _cachedCompanyInfo = null;
            return null;
        }

        try
        {
            // A JSON literal null deserializes to a null DTO, which is cached and returned like a
            // missing value.
            var dto = JsonSerializer.Deserialize<CompanyInfoDto?>(companyInfosJson);
            _cachedCompanyId = companyId;
            _cachedCompanyInfo = dto;
            return dto;
        }
        catch (JsonException ex)
        {
            // Malformed JSON becomes a UserFriendlyException carrying the parser message and a
            // localized text, and the cache keeps its old values.
            throw new UserFriendlyException(ex.Message, Loc.GetSettingsCompanyInformationDeserializationError());
        }
    }
}
