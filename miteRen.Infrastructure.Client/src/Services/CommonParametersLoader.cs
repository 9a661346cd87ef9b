/*
 * Loads the POS client's configuration from the local database's parameter rows and exposes it as
 * a CommonParamModel plus a set of typed flat properties. Load maps rows onto CommonParamModel
 * properties of the same name by reflection, then reads a fixed list of named rows into the flat
 * properties with per-setting defaults. Register info, branch office, default price segment and
 * per-device report defaults are taken only from rows whose company, premise and device IDs match
 * the current POS device. On failure every loaded object is cleared: SQLite error code 1 and
 * non-SQLite exceptions return null, and other SQLite codes are rethrown as a
 * UserFriendlyException. Cashier permissions, the refresh token and the
 * synchronization-cancellation flag are read or written by separate calls.
 */
using miteRen.Common.Attributes;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.DTOs.BranchOffice;
using miteRen.Common.Enumerations.Email;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.RPC.Parameters.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using MediatR;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services
{
    /// <summary>
    /// Holds one loaded configuration per instance; values stay in memory until ReloadSettings or a
    /// getter-triggered load replaces them.
    /// </summary>
    public class CommonParametersLoader : ICommonParametersLoader
    {
        /// <summary>
        /// Supplies CurrentPosDevice, whose company, premise and device IDs scope the
        /// device-specific rows.
        /// </summary>
        private readonly IPosAppContext AppContext;
        /// <summary>
        /// Sends the command that copies a saved refresh token to the server.
        /// </summary>
        private readonly IMediator Mediator;
        /// <summary>
        /// Each read opens and disposes its own context from this factory.
        /// </summary>
        private IPosDbContextFactory DbFactory { get; }
        /// <summary>
        /// Used to open a scope for resolving IPosDeviceConfigurationService when a default price
        /// segment is found.
        /// </summary>
        public IServiceProvider ServiceProvider { get; set; }

        public CommonParametersLoader(IPosAppContext appContext, IMediator mediator, IPosDbContextFactory dbFactory, IServiceProvider serviceProvider)
        {
            AppContext = appContext;
            Mediator = mediator;
            DbFactory = dbFactory;
            ServiceProvider = serviceProvider;
        }

        public bool ShowName2OnTiles { get; private set; }
        public bool AllowSynchronizationCancellation { get; private set; }
        public bool ShowPricelistChooser { get; private set; }
        /// <summary>
        /// Set from the device's RegisterInfoDto row; cleared at the start of each load and on
        /// failure.
        /// </summary>
        public RegisterInfoDto Register { get; set; }
        /// <summary>
        /// Null when the device has no BranchOffice row, the value is blank or it is not valid
        /// JSON.
        /// </summary>
        public BranchOfficeDto BranchOffice { get; private set; }
        private CommonParamModel _commonParameters;
        /// <summary>
        /// Lazy accessor: the first read, or any read after a failed load, runs Load and blocks the
        /// calling thread until it completes.
        /// </summary>
        public CommonParamModel CommonParameters
        {
            get
            {
                // Load sets the backing field to a new model as its first step, so a read made
                // while a load is running gets the partly filled instance.
                if (_commonParameters != null) return _commonParameters;
                Task<CommonParamModel> task = Load();
                task.Wait();
                // A failed load returns null, which leaves the field null, so the next read tries
                // the load again.
                _commonParameters = task.Result;
                return _commonParameters;
            }
            private set
            {
                _commonParameters = value;
            }

        }

        // Two until the first load, as the calculation services that read it may calculate before then.
        public int PriceNumberOfDecimals { get; private set; } = 2;

        /// <summary>
        /// Overwritten on every load; a missing row gives an empty string.
        /// </summary>
        public string FinishRegisterEmailAddress { get; set; }

        public bool AskPrintCopyReason { get; set; }

        public bool AskPrintFormat { get; private set; }

        public bool ShortcutsAlwaysVisible { get; private set; }

        public int CompoundItemMode { get; private set; }

        public EmailProvider EmailProvider { get; private set; }

        public string EmailSignature { get; private set; }

        public ReportParamModel DefaultReports { get; private set; }

        public PermissionsDto Permissions { get; private set; }

        public bool ShowRegisterTextBeforeName { get; set; }

        public bool IsViewEditMode { get; set; }

        /// <summary>
        /// Set only after a successful read, so a reload does not refresh
        /// AllowSynchronizationCancellation.
        /// </summary>
        private bool SynchronizationParametersLoaded { get; set; }
        public bool AllowViewEditing { get; set; }
        public bool EnableInlineItemInsert { get; set; }
        public bool RemoveItemSearchFocusOnEnter { get; private set; }
        public bool LegalPersonMandatoryWhenSerialNumberEntered { get; private set; }
        public bool DisableAutomaticPaymentFinish { get; set; }
        public bool NegativeQuantityControl { get; private set; }
        /// <summary>
        /// Reset to true at the start of each load; it feeds ShowDeliveryNoteShop together with the
        /// model's EnableShop flag.
        /// </summary>
        private bool EnableDeliveryNoteShop { get; set; }
        /// <summary>
        /// Reading CommonParameters here can trigger a blocking load. Without a loaded model the
        /// result is false.
        /// </summary>
        public bool ShowDeliveryNoteShop => (CommonParameters?.EnableShop ?? false) && EnableDeliveryNoteShop;

        /// <summary>
        /// The getter already loads when nothing is cached, so the explicit Load only runs again
        /// when that first attempt returned null.
        /// </summary>
        public async Task<CommonParamModel> LoadSettings()
        {
            if (CommonParameters != null)
            {
                return CommonParameters;
            }
            return await Load();
        }

        /// <summary>
        /// Always rereads the database and replaces the cached model and all flat properties,
        /// unlike LoadSettings.
        /// </summary>
        public Task<CommonParamModel> ReloadSettings()
        {
            return Load();
        }

        /// <summary>
        /// Fills the model by reflection, then loads the synchronization flag, report defaults and
        /// the fixed list of flat settings, in that order. Values from a previous load are reset so
        /// they do not survive.
        /// </summary>
        private async Task<CommonParamModel> Load()
        {
            try
            {
                // Replaces the model before reading, so properties with no matching row keep their
                // type defaults rather than earlier values.
                CommonParameters = new();
                Register = null;
                BranchOffice = null;
                EnableDeliveryNoteShop = true;

                // Report defaults use a second context for PosReport, but the parameter queries
                // built here run on this one.
                await using (var dbContext = await DbFactory.CreateDbContextAsync())
                {
                    // Register info from PosParameters
                    Register = await LoadRegister(dbContext);

                    // Read-only access; none of these rows are modified.
                    var basicParameterQuery = dbContext.Parameter.AsNoTracking();

                    if (basicParameterQuery is not null)
                    {
                        // Rows with these names fill the flat properties of this class rather than
                        // CommonParamModel.
                        var additionalParameterNames = new List<string>
                        {
                            "AskPrintCopyReason",
                            "ShowPricelistChooser",
                            "ShortcutsAlwaysVisible",
                            "CompoundItemMode",
                            "FinishRegisterEmailAddress",
                            "AskPrintFormat",
                            "EmailProvider",
                            "ShowName2OnTiles",
                            "EmailSignature",
                            "ShowRegisterTextBeforeName",
                            "AllowViewEditing",
                            "EnableInlineItemInsert",
                            "RemoveItemSearchFocusOnEnter",
                            "LegalPersonMandatoryWhenSerialNumberEntered",
                            "DisableAutomaticPaymentFinish",
                            "NegativeQuantityControl",
                            "EnableDeliveryNoteShop",
                            "BranchOffice",
                            "DefaultPriceSegment"
                        };

                        // A parameter row is applied to the model only when its Name exactly
                        // equals a public property name, case included.
                        var properties = CommonParameters.GetType().GetProperties();

                        // Both queries are deferred and run only when enumerated below.
                        var parameterQuery = basicParameterQuery.Where(f =>
                            properties.Select(s => s.Name).Any(prop => prop.Equals(f.Name)));

                        var additionalParameters = basicParameterQuery.Where(f =>
                            additionalParameterNames.Any(prop => prop.Equals(f.Name)));

                        // The context runs one query at a time, so each list is read when it is
                        // used; the additional parameters are read after the report defaults are built.
                        foreach (var parameter in await parameterQuery.ToListAsync())
                        {
                            // Rows are not filtered by device here, so when several rows share a
                            // name, each later row overwrites the value set by an earlier one.
                            var property = properties
                                .Where(f => f.Name.Equals(parameter.Name)).FirstOrDefault();
                            if (property != null)
                            {
                                // A bool property is set only when the text parses as true or
                                // false in any letter case. Otherwise it falls through to the
                                // other checks.
                                if (property.PropertyType == typeof(bool) && bool.TryParse(parameter.Value, out var boolOut))
                                {
                                    property.SetValue(CommonParameters, boolOut);
                                }
                                else
                                {
                                    // On a successful parse the row is done. If "abc" is stored
                                    // for an int property, the later type checks still run.
                                    if (property.PropertyType == typeof(int) || property.PropertyType == typeof(int?))
                                    {
                                        if (int.TryParse(parameter.Value, out var intOut))
                                        {
                                            property.SetValue(CommonParameters, intOut);
                                            continue;
                                        }
                                    }
                                    // decimal.TryParse uses the current culture, so the decimal
                                    // separator in the stored text must match it.
                                    if (property.PropertyType == typeof(decimal) || property.PropertyType == typeof(decimal?))
                                    {
                                        if (decimal.TryParse(parameter.Value, out var decimalOut))
                                        {
                                            property.SetValue(CommonParameters, decimalOut);
                                            continue;
                                        }
                                    }
                                    // Strings are stored as-is, including null.
                                    if (property.PropertyType == typeof(string))
                                    {
                                        property.SetValue(CommonParameters, parameter.Value);
                                    }
                                    else if (property.PropertyType.CustomAttributes.Any(f => f.AttributeType == typeof(SerializableAttribute)))
                                    {
                                        if (!string.IsNullOrEmpty(parameter.Value))
                                        {
                                            property.SetValue(CommonParameters,
                                                JsonSerializer.Deserialize(parameter.Value, property.PropertyType));
                                        }
                                    }
                                    else if (property.PropertyType.IsEnum)
                                    {
                                        // Enum.Parse accepts a member name or a number. Any other
                                        // text throws, which ends the whole load in the catch
                                        // block.
                                        object obj = Enum.Parse(property.PropertyType, parameter.Value);
                                        property.SetValue(CommonParameters, obj);
                                    }
                                    else
                                    {
                                        property.SetValue(CommonParameters, parameter.Value);
                                    }
                                }
                            }
                        }
                        // For example, PriceIsFourDecimals = true gives 4 and false gives 2. Price
                        // calculations read this property.
                        PriceNumberOfDecimals = CommonParameters.PriceIsFourDecimals ? 4 : 2;

                        // Runs only once per instance; later loads skip it because of its loaded
                        // flag.
                        await LoadSynchronizationParameters();

                        // Must finish before the additional list is read, since both use this
                        // load's context.
                        DefaultReports = await CreateDefaultReportObject(basicParameterQuery);
                        //Additional task done
                        var additionalParameters1 = await additionalParameters.ToListAsync();

                        // Convert.ToBoolean returns false for a missing row (null). Text other
                        // than true or false throws and ends the load in the catch block.
                        AskPrintCopyReason = Convert.ToBoolean(additionalParameters1.Where(f => f.Name.Equals("AskPrintCopyReason")).Select(s => s.Value).FirstOrDefault());

                        ShowPricelistChooser = Convert.ToBoolean(additionalParameters1.Where(f => f.Name.Equals("ShowPricelistChooser")).Select(s => s.Value).FirstOrDefault());

                        ShortcutsAlwaysVisible = Convert.ToBoolean(additionalParameters1.Where(f => f.Name.Equals("ShortcutsAlwaysVisible")).Select(s => s.Value).FirstOrDefault());

                        // A missing row gives 0. Non-numeric text throws and ends the load.
                        CompoundItemMode = Convert.ToInt32(additionalParameters1.Where(f => f.Name.Equals("CompoundItemMode")).Select(s => s.Value).FirstOrDefault());

                        FinishRegisterEmailAddress = additionalParameters1.Where(f => f.Name.Equals("FinishRegisterEmailAddress")).Select(s => s.Value).FirstOrDefault() ?? string.Empty;

                        AskPrintFormat = Convert.ToBoolean(additionalParameters1.Where(f => f.Name.Equals("AskPrintFormat")).Select(s => s.Value).FirstOrDefault());

                        // EmailProvider is not reset at the start of a load, so an absent or
                        // unparsable value keeps the provider from the previous load.
                        if (Enum.TryParse<EmailProvider>(additionalParameters1.Where(f => f.Name.Equals("EmailProvider")).Select(s => s.Value).FirstOrDefault(), out var emailProviderEnum))
                        {
                            EmailProvider = emailProviderEnum;
                        }

                        ShowName2OnTiles = Convert.ToBoolean(additionalParameters1.Where(f => f.Name.Equals("ShowName2OnTiles")).Select(s => s.Value).FirstOrDefault());

                        EmailSignature = additionalParameters1.Where(f => f.Name.Equals("EmailSignature")).Select(s => s.Value).FirstOrDefault() ?? string.Empty;

                        ShowRegisterTextBeforeName = Convert.ToBoolean(additionalParameters1.Where(f => f.Name.Equals("ShowRegisterTextBeforeName")).Select(s => s.Value).FirstOrDefault());

                        // Defaults to true when no row exists. A stored "False" turns it off.
                        AllowViewEditing = Convert.ToBoolean((additionalParameters1.Where(f => f.Name.Equals("AllowViewEditing")).Select(s => s.Value).FirstOrDefault()) ?? "True");

                        EnableInlineItemInsert = Convert.ToBoolean((additionalParameters1.Where(f => f.Name.Equals("EnableInlineItemInsert")).Select(s => s.Value).FirstOrDefault()) ?? "False");

                        // TryParse here means a missing or unparsable value gives true instead of
                        // throwing like the Convert calls above.
                        RemoveItemSearchFocusOnEnter = bool.TryParse(additionalParameters1.Where(f => f.Name.Equals("RemoveItemSearchFocusOnEnter")).Select(s => s.Value).FirstOrDefault(), out var removeItemSearchFocusOnEnter) ? removeItemSearchFocusOnEnter : true;

                        LegalPersonMandatoryWhenSerialNumberEntered = Convert.ToBoolean((additionalParameters1.Where(f => f.Name.Equals("LegalPersonMandatoryWhenSerialNumberEntered")).Select(s => s.Value).FirstOrDefault()) ?? "False");

                        DisableAutomaticPaymentFinish = Convert.ToBoolean((additionalParameters1.Where(f => f.Name.Equals("DisableAutomaticPaymentFinish")).Select(s => s.Value).FirstOrDefault()) ?? "False");

                        NegativeQuantityControl = Convert.ToBoolean((additionalParameters1.Where(f => f.Name.Equals("NegativeQuantityControl")).Select(s => s.Value).FirstOrDefault()) ?? "True");
                        EnableDeliveryNoteShop = bool.TryParse(additionalParameters1.Where(f => f.Name.Equals("EnableDeliveryNoteShop")).Select(s => s.Value).FirstOrDefault(), out var enableDeliveryNoteShop) ? enableDeliveryNoteShop : true;
                        // Without a current device, the branch office is null and no default price
                        // segment is applied.
                        var currentDevice = AppContext.CurrentPosDevice;
                        // Only the row for this exact company, premise and device is used.
                        BranchOffice = DeserializeBranchOffice(additionalParameters1
                            .Where(f => f.Name.Equals("BranchOffice") &&
                                        currentDevice != null &&
                                        f.CompanyId == currentDevice.CompanyID &&
                                        f.BuisnessPremiseId == currentDevice.BusinessPremiseID &&
                                        f.ElectronicDeviceId == currentDevice.ElectronicDeviceID)
                            .Select(s => s.Value)
                            .FirstOrDefault());

                        if (currentDevice != null)
                        {
                            var defaultPriceSegment = additionalParameters1.FirstOrDefault(f =>
                                f.Name == "DefaultPriceSegment" &&
                                f.CompanyId == currentDevice.CompanyID &&
                                f.BuisnessPremiseId == currentDevice.BusinessPremiseID &&
                                f.ElectronicDeviceId == currentDevice.ElectronicDeviceID);

                            if (defaultPriceSegment != null)
                            {
                                // Disposing the scope at the end of this block also disposes the
                                // scoped configuration service.
                                using var scope = ServiceProvider.CreateScope();
                                var posDeviceConfigurationService = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();
                                // Persists the segment through the configuration service, then
                                // mirrors it on the in-memory device so current readers see it
                                // without a reload.
                                await posDeviceConfigurationService.SetDefaultPriceSegment(
                                    currentDevice.CompanyID,
                                    currentDevice.BusinessPremiseID,
                                    currentDevice.ElectronicDeviceID,
                                    defaultPriceSegment.Value);

                                currentDevice.DefaultPriceSegment = defaultPriceSegment.Value;
                            }
                        }
                    }

                    return CommonParameters;
                }
            }

            catch (Exception exception)
            {
                // Clearing the model makes the next CommonParameters read attempt a fresh load.
                CommonParameters = null;
                Register = null;
                BranchOffice = null;

                // An exact type check: only SqliteException itself is handled here, not types
                // derived from it.
                if (exception.GetType() == typeof(SqliteException))
                {
                    var ex = (SqliteException)exception;
                    // Any code other than 1 reaches the user as a UserFriendlyException carrying
                    // the SQLite message. Code 1 yields null like other failures.
                    if (ex.SqliteErrorCode != 1)
                    {
                        throw new Common.UserFriendlyException(ex.Message, ex.Message);
                    }
                    else
                    {
                        return null;
                    }
                }



                // Every other exception, including JSON and format errors from the steps above,
                // yields null.
                return null;
            }
        }

        /// <summary>
        /// Returns null for blank or malformed JSON, so a bad branch office row does not fail the
        /// whole load.
        /// </summary>
        private static BranchOfficeDto DeserializeBranchOffice(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            try
            {
                return JsonSerializer.Deserialize<BranchOfficeDto>(value);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the device's RegisterInfoDto JSON from PosParameter. Invalid JSON is not caught
        /// here, so it fails Load.
        /// </summary>
        private async Task<RegisterInfoDto> LoadRegister(PosDbContext dbContext)
        {
            var currentDevice = AppContext.CurrentPosDevice;
            if (currentDevice == null)
            {
                return null;
            }

            var parameterValue = await dbContext.PosParameter.AsNoTracking()
                .Where(parameter =>
                    parameter.Name == "RegisterInfoDto" &&
                    parameter.CompanyId == currentDevice.CompanyID &&
                    parameter.BuisnessPremiseId == currentDevice.BusinessPremiseID &&
                    parameter.ElectronicDeviceId == currentDevice.ElectronicDeviceID)
                .Select(parameter => parameter.Value)
                .FirstOrDefaultAsync();

            return string.IsNullOrWhiteSpace(parameterValue)
                ? null
                : JsonSerializer.Deserialize<RegisterInfoDto>(parameterValue);
        }
        /// <summary>
        /// Resolves each report slot of ReportParamModel in this order: the device's stored id,
        /// then the global stored id, then the first report whose type and paper match the
        /// property's attributes. Stored ids count only if they exist in PosReport.
        /// </summary>
        private async Task<ReportParamModel> CreateDefaultReportObject(IQueryable<Parameter> parameterQuery)
        {
            // A separate context for PosReport queries, while parameterQuery still runs on Load's
            // context.
            await using var ctx = await DbFactory.CreateDbContextAsync();

            // Known report ids, used to drop stored ids that point to removed reports.
            List<string> reportIds = await ctx.PosReport.Select(s => s.Id).ToListAsync();

            // Global defaults are the row whose premise and device IDs are both empty.
            string defaultReportsValue = await parameterQuery
                .Where(f => f.Name.Equals("DefaultReports"))
                .Where(f => string.IsNullOrEmpty(f.BuisnessPremiseId) && string.IsNullOrEmpty(f.ElectronicDeviceId))
                .Select(s => s.Value)
                .FirstOrDefaultAsync();

            var currentDevice = AppContext.CurrentPosDevice;
            var deviceQuery = parameterQuery.Where(f => f.Name.Equals("DefaultReportsForDevice"));
            // Without a current device, the always-false filter makes the device lookup return
            // null.
            if (currentDevice != null)
            {
                deviceQuery = deviceQuery
                    .Where(f => f.CompanyId.Equals(currentDevice.CompanyID))
                    .Where(f => f.BuisnessPremiseId.Equals(currentDevice.BusinessPremiseID))
                    .Where(f => f.ElectronicDeviceId.Equals(currentDevice.ElectronicDeviceID));
            }
            else
                deviceQuery = deviceQuery.Where(f => false);

            string deviceReportsValue = await deviceQuery.Select(s => s.Value).FirstOrDefaultAsync();

            ReportParamModel defaultReportParamModel = null;
            ReportParamModel defaultReportParamModelDevice = null;
            // Malformed JSON in either row throws and fails the whole load.
            if (!string.IsNullOrEmpty(defaultReportsValue))
                defaultReportParamModel = JsonSerializer.Deserialize<ReportParamModel>(defaultReportsValue);
            if (!string.IsNullOrEmpty(deviceReportsValue))
                defaultReportParamModelDevice = JsonSerializer.Deserialize<ReportParamModel>(deviceReportsValue);

            var result = new ReportParamModel();
            PropertyInfo[] properties = typeof(ReportParamModel).GetProperties();
            // For example, device value "A" missing from PosReport and global value "B" present
            // give "B". If neither exists, the slot stays null for the second pass.
            foreach (PropertyInfo propertyInfo in properties)
            {
                string reportId = null;
                if (defaultReportParamModelDevice != null)
                {
                    // Null values become empty strings so they fail the Contains check.
                    string deviceReportId = propertyInfo.GetValue(defaultReportParamModelDevice)?.ToString() ?? string.Empty;
                    if (reportIds.Contains(deviceReportId))
                        reportId = propertyInfo.GetValue(defaultReportParamModelDevice)?.ToString();
                }
                if (defaultReportParamModel != null && (string.IsNullOrEmpty(reportId) || !reportIds.Contains(reportId)))
                {
                    string defaultReportId = propertyInfo.GetValue(defaultReportParamModel)?.ToString() ?? string.Empty;
                    if (reportIds.Contains(defaultReportId))
                        reportId = defaultReportId;
                }
                // Slots with no valid stored id are set to null here.
                propertyInfo.SetValue(result, reportId);
            }

            var reports = ctx.PosReport.AsNoTracking();
            // Second pass: fills only the slots the stored ids left empty.
            foreach (PropertyInfo propertyInfo in properties)
            {
                if (!string.IsNullOrEmpty(propertyInfo.GetValue(result) as string))
                    continue;

                // A property without these attributes searches for the enum defaults.
                ReportType reportType = default;
                PaperType paperType = default;
                var reportTypeAttribute = propertyInfo.GetCustomAttribute<ReportTypeAttribute>();
                if (reportTypeAttribute != null)
                    reportType = reportTypeAttribute.ReportType;
                var reportPaperAttribute = propertyInfo.GetCustomAttribute<ReportPaperAttribute>();
                if (reportPaperAttribute != null)
                    paperType = reportPaperAttribute.PaperType;

                // One query per empty slot. Which report wins among several matches depends on the
                // database's row order.
                PosReport posReport = await reports.FirstOrDefaultAsync(f => f.ReportType.Equals(reportType) && f.PaperType.Equals(paperType));
                if (posReport != null)
                    propertyInfo.SetValue(result, posReport.Id);
            }

            return result;
        }

        /// <summary>
        /// Loads the Permissions row for this cashier's UserId. An empty or null cashier id clears
        /// the cached permissions and returns null.
        /// </summary>
        public async Task<PermissionsDto> LoadPermissions(string cashierId)
        {
            await using var dbContext = await DbFactory.CreateDbContextAsync();
            if (!string.IsNullOrEmpty(cashierId))
            {
                string permissions = await dbContext.Parameter.AsNoTracking()
                    .Where(f => f.UserId.Equals(cashierId) && f.Name.Equals(nameof(Permissions)))
                    .Select(s => s.Value).FirstOrDefaultAsync();
                // A missing row deserializes "{}", giving a PermissionsDto with default values
                // instead of null.
                Permissions = JsonSerializer.Deserialize<PermissionsDto>(permissions ?? "{}");
                return Permissions;
            }
            else
            {
                Permissions = null;
                return null;
            }
        }

        /// <summary>
        /// Upserts the RefreshToken row in the local database, then sends it to the server through
        /// the mediator. A null token is stored as an empty string.
        /// </summary>
        public void SaveRefreshToken(string RefreshToken)
        {
            using var dbContext = DbFactory.CreateDbContext();
            // nameof gives "RefreshToken". The row is looked up by name only, not by device.
            var parameter = dbContext.Parameter.Where(f => f.Name.Equals(nameof(RefreshToken))).FirstOrDefault();
            if (parameter != null)
            {
                parameter.Value = RefreshToken ?? string.Empty;
            }
            else
            {
                // New rows take the current device's IDs, or empty strings when there is no
                // device.
                parameter = new Parameter()
                {
                    Id = GuidHelper.GetUUID(),
                    Name = nameof(RefreshToken),
                    Value = RefreshToken ?? string.Empty,
                    BuisnessPremiseId = AppContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
                    CompanyId = AppContext.CurrentPosDevice?.CompanyID ?? string.Empty,
                    ElectronicDeviceId = AppContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty
                };
                dbContext.Parameter.Add(parameter);
            }
            dbContext.SaveChanges();

            //Update parameter also on server
            var cmd = new SaveParameterCommand { Parameter = parameter };
            // Send is not awaited, so this method returns without waiting for the server update.
            Mediator.Send(cmd);
        }

        /// <summary>
        /// Reads AllowSynchronizationCancellation once per instance. A missing row gives false.
        /// </summary>
        public async Task LoadSynchronizationParameters()
        {
            if (SynchronizationParametersLoaded) return;
            try
            {
                await using var dbContext = await DbFactory.CreateDbContextAsync();

                string value = await dbContext.Parameter.AsNoTracking()
                    .Where(f => f.Name.Equals(nameof(AllowSynchronizationCancellation)))
                    .Select(s => s.Value)
                    .FirstOrDefaultAsync() ?? "False";
                AllowSynchronizationCancellation = Convert.ToBoolean(value);

                SynchronizationParametersLoaded = true;
            }
            catch (SqliteException sqlEx)
            {
                // SQLite code 11 is rethrown. Other SQLite codes and all other exceptions return
                // quietly with the flag still false, so the next call tries again.
                if (sqlEx.SqliteErrorCode == 11)
                    throw;
                return;
            }
            catch (Exception)
            {
                return;
            }
        }
    }
}
