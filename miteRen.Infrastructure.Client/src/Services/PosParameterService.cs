/*
 * Reads and writes named string parameters in the PosParameter table, either scoped to the current
 * device from the app context or shared across devices. Each method opens its own database context
 * from the factory and disposes it in a finally block, so no context outlives a call. Reads return
 * an empty string and writes return false when the name is blank or, for device-scoped calls, when
 * no device is selected. Reads and SaveCommonParameter handle SQLite errors with code 1, while
 * SaveParameter lets every exception reach the caller.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Common.Utils;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Services
{
    /// <summary>
    /// Device parameters are keyed by name plus premise, company and device id, while common
    /// parameters are keyed by name on rows with no premise, company or device id.
    /// </summary>
    public class PosParameterService : IPosParameterService
    {
        /// <summary>
        /// Used to open a fresh context per call rather than holding one for the service's
        /// lifetime.
        /// </summary>
        private IPosDbContextFactory DbContextFactory { get; set; }
        /// <summary>
        /// Supplies the current device whose ids scope the device parameters.
        /// </summary>
        private IPosAppContext AppContext { get; set; }

        public PosParameterService(IPosDbContextFactory dbContext, IPosAppContext appContext)
        {
            DbContextFactory = dbContext;
            AppContext = appContext;
        }

        public async Task<string> GetParameter(string paramName)
        {
            if (string.IsNullOrWhiteSpace(paramName))
            {
                return string.Empty;
            }

            // With no device selected there are no ids to match, so the lookup is skipped and an
            // empty string returned.
            if (!AppContext.HasContext || AppContext.CurrentPosDevice is null)
            {
                return string.Empty;
            }

            // Captured in a local after the null check, so the whole query uses one device even if
            // the context switches during the awaits.
            var device = AppContext.CurrentPosDevice!;

            try
            {
                // Created inside the try, so a code-1 SqliteException raised while opening the
                // context also yields an empty string.
                var db = await DbContextFactory.CreateDbContextAsync();
                try
                {
                    // Read-only lookup, so tracking is off; with several matching rows, the one
                    // returned is whichever the database yields first, as there is no ordering.
                    var paramValue = await db.PosParameter.Where(p =>
                            p.Name == paramName &&
                            p.BuisnessPremiseId == device.BusinessPremiseID &&
                            p.CompanyId == device.CompanyID &&
                            p.ElectronicDeviceId == device.ElectronicDeviceID)
                        .Select(p => p.Value)
                        .AsNoTracking()
                        .FirstOrDefaultAsync();

                    // A missing row and a row with a null value both come back as an empty string.
                    return paramValue ?? string.Empty;
                }
                finally
                {
                    if (db != null) await db.DisposeAsync();
                }
            }
            catch (SqliteException ex) when (ex.SqliteErrorCode == 1)
            {
                // Only SQLite error code 1 is mapped to an empty value; other errors propagate.
                return string.Empty;
            }
        }

        /// <summary>
        /// Needs no device context, so it works before any device is selected.
        /// </summary>
        public async Task<string> GetCommonParameter(string paramName)
        {
            if (string.IsNullOrWhiteSpace(paramName))
            {
                return string.Empty;
            }

            try
            {
                var db = await DbContextFactory.CreateDbContextAsync();
                try
                {
                    // Only shared rows with null ids are considered, so device-specific rows with
                    // the same name are skipped.
                    var paramValue = await db.PosParameter.Where(p =>
                            p.Name == paramName &&
                            p.BuisnessPremiseId == null &&
                            p.CompanyId == null &&
                            p.ElectronicDeviceId == null).Select(p => p.Value)
                        .AsNoTracking()
                        .FirstOrDefaultAsync();

                    return paramValue ?? string.Empty;
                }
                finally
                {
                    if (db != null) await db.DisposeAsync();
                }
            }
            catch (SqliteException ex) when (ex.SqliteErrorCode == 1)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Upserts the parameter for the current device: updates the matching row's value or
        /// inserts a new row, then saves.
        /// </summary>
        public async Task<bool> SaveParameter(string paramName, string value)
        {
            if (string.IsNullOrWhiteSpace(paramName) ||
                !AppContext.HasContext ||
                AppContext.CurrentPosDevice is null)
            {
                return false;
            }

            var device = AppContext.CurrentPosDevice!;

            // Opened outside any catch, so failures here and in the save reach the caller instead
            // of returning false.
            var db = await DbContextFactory.CreateDbContextAsync();

            try
            {
                // Tracked query, unlike the reads, so changing Value on an existing row is
                // detected by SaveChangesAsync.
                var param = await db.PosParameter.FirstOrDefaultAsync(p =>
                    p.Name == paramName &&
                    p.BuisnessPremiseId == device.BusinessPremiseID &&
                    p.CompanyId == device.CompanyID &&
                    p.ElectronicDeviceId == device.ElectronicDeviceID);

                if (param is null)
                {
                    // The new row copies the device's three ids so later GetParameter calls for
                    // this device find it.
                    param = new PosParameter()
                    {
                        Id = GuidHelper.GetUUID(),
                        Name = paramName,
                        BuisnessPremiseId = device.BusinessPremiseID,
                        CompanyId = device.CompanyID,
                        ElectronicDeviceId = device.ElectronicDeviceID
                    };

                    await db.PosParameter.AddAsync(param);
                }

                // Also set after AddAsync for new rows; the entity is already tracked, so the
                // value is still inserted.
                param.Value = value;
                // Example: saving name X twice for one device leaves one row holding the second
                // value, because the second call finds and updates the first row.
                await db.SaveChangesAsync();

                return true;
            }
            finally
            {
                if (db != null) await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Same upsert as SaveParameter but on the shared row, and it works without a selected
        /// device.
        /// </summary>
        public async Task<bool> SaveCommonParameter(string paramName, string value)
        {
            if (string.IsNullOrWhiteSpace(paramName))
            {
                return false;
            }

            // Created before the inner try, so a code-1 error while opening the context is not
            // turned into false.
            var db = await DbContextFactory.CreateDbContextAsync();

            try
            {
                try
                {
                    // Only the shared row with null ids can match, so device-specific rows with
                    // the same name are left untouched.
                    var param = await db.PosParameter.FirstOrDefaultAsync(p =>
                        p.Name == paramName &&
                        p.BuisnessPremiseId == null &&
                        p.CompanyId == null &&
                        p.ElectronicDeviceId == null);

                    if (param is null)
                    {
                        // Here the value is set in the initializer, since the else branch only
                        // covers existing rows.
                        param = new PosParameter()
                        {
                            Id = GuidHelper.GetUUID(),
                            Name = paramName,
                            Value = value,
                            BuisnessPremiseId = null,
                            CompanyId = null,
                            ElectronicDeviceId = null
                        };

                        await db.PosParameter.AddAsync(param);
                    } else
                        param.Value = value;
                    await db.SaveChangesAsync();

                    return true;
                }
                catch (SqliteException ex) when (ex.SqliteErrorCode == 1)
                {
                    // Code-1 SQLite errors from the lookup or the save report false; the finally
                    // still disposes the context.
                    return false;
                }
            }
            finally
            {
                if (db != null) await db.DisposeAsync();
            }
        }
    }
}
