/*
 * Keeps a POS client's device registrations, window layout, logging level, document type and
 * license dates as one JSON document. The document is stored in a file when the path provider
 * returns a path, or under a MAUI Preferences key when it returns an empty path. Every handler
 * reads the whole document through the private GetConfiguration, changes it in memory and writes
 * it back whole through SetConfiguration, so nothing is cached between calls. Registered devices
 * are matched by the triple of company, business premise and electronic device IDs. Handlers that
 * change the device the app is running as also copy the change onto AppContext.CurrentPosDevice,
 * and server calls use services resolved from a fresh DI scope.
 */
using System.Text.Json;
using AutoMapper;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using miteRen.Common.DTOs.BranchOffice;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Core.Application.Client.Features.PosAppContext.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Warehouse.Commands;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Services;

public class PosDevicePreferencesConfigurationService : IPosDeviceConfigurationService
{
    /// <summary>
    /// Used to open a short-lived scope for each remote call, so the auth and warehouse services
    /// are resolved and disposed per request rather than held by this service.
    /// </summary>
    public IServiceScopeFactory ServiceScopeFactory { get; }
    public IPosAppContext AppContext { get; }
    public IPosPathProvider PosPathProvider { get; }
    public IMediator Mediator { get; }
    public IMapper Mapper { get; }

    /// <summary>
    /// Preferences key that InitializeClientId writes the client ID under.
    /// </summary>
    public const string DeviceClientId = "DeviceClientId";
    /// <summary>
    /// Preferences key holding the serialized configuration JSON, used only when no config file
    /// path is set.
    /// </summary>
    public const string PosDeviceConfiguration = "PosDeviceConfiguration";

    public PosDevicePreferencesConfigurationService(IServiceScopeFactory serviceScopeFactory, IPosAppContext appContext, IPosPathProvider posPathProvider, IMediator mediator, IMapper mapper)
    {
        ServiceScopeFactory = serviceScopeFactory;
        AppContext = appContext;
        PosPathProvider = posPathProvider;
        Mediator = mediator;
        Mapper = mapper;
    }


    /// <summary>
    /// Retrieves the current POS device configuration.
    /// When an app config file path is set, reads the JSON file directly.
    /// Otherwise, uses .NET MAUI Preferences API.
    /// </summary>
    private PosDeviceConfigurationDto? GetConfiguration()
    {
        // The Preferences value is read first and is the result only when the path provider
        // returns no path; a non-empty path makes the file the sole source.
        var val = Preferences.Default.Get<string?>(PosDeviceConfiguration, null);

        // The path provider is queried again at each step rather than once, so every check here
        // uses whatever the provider returns at that moment.
        if (!string.IsNullOrEmpty(PosPathProvider.GetAppConfigFilePath()))
        {
            if (File.Exists(PosPathProvider.GetAppConfigFilePath()))
            {
                try
                {
                    val = File.ReadAllText((PosPathProvider?.GetAppConfigFilePath()));
                }
                catch (Exception)
                {
                    // An I/O failure is reported as no configuration, the same result as a missing
                    // file.
                    return null;
                }
            }
            else
            {
                // With a path set but no file present, null is returned even if Preferences still
                // holds JSON under the key.
                return null;
            }
        }

        if (string.IsNullOrEmpty(val))
            return null;

        // Malformed JSON is not caught here; in handlers that wrap their body in try/catch it
        // becomes false or null, and in the others it reaches the caller. Each call builds a new
        // object graph, so two reads never share item instances.
        return JsonSerializer.Deserialize<PosDeviceConfigurationDto>(val);
    }

    public async Task<PosDeviceConfigurationDto?> GetConfiguration(GetConfigurationsQuery query, CancellationToken cancellationToken = default)
    {
        // The read is synchronous and wrapped in a completed task to fit the async interface.
        return await Task.FromResult(GetConfiguration());
    }

    private void SetConfiguration(PosDeviceConfigurationDto config)
    {
        if (config == null)
            throw new Exception("SetConfiguration(PosDeviceConfigurationDto config) -> config is null");

        // The whole document is serialized, so each save replaces all stored settings at once.
        var json = JsonSerializer.Serialize(config);

        if (!string.IsNullOrEmpty(PosPathProvider.GetAppConfigFilePath()))
        {
            try
            {
                var filePath = PosPathProvider.GetAppConfigFilePath();
                var directory = Path.GetDirectoryName(filePath);

                // The parent directory is created on first save so the write can succeed on a
                // fresh install.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                File.WriteAllText(filePath, json);
            }
            catch (Exception)
            {
            }
        }
        else
        {
            Preferences.Default.Set<string>(PosDeviceConfiguration, json);
        }
    }

    public async Task<string> GetClientId(GetClientIdQuery query, CancellationToken cancellationToken = default)
    {
        // Always yields the fixed text "Demo"; the value stored under DeviceClientId is not read
        // here.
        return await Task.FromResult("Demo");
    }

    public async Task<bool> GetDeviceConfigExistByServerId(GetDeviceConfigExistByServerIdQuery query, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        if (config == null)
            return false;

        // With no stored configuration the answer is false rather than an error.
        return await config.Exist(f => f.ServerId == query.ServerId);
    }

    public async Task<string> InitializeClientId(InitializeClientIdCommand command, CancellationToken cancellationToken = default)
    {
        // Because GetClientId always returns a non-empty string, a command with CheckExisting set
        // returns that string and skips the Preferences write.
        if (command.CheckExisting)
        {
            var existing = await GetClientId(new GetClientIdQuery(), cancellationToken);
            if (!string.IsNullOrEmpty(existing))
                return existing;
        }

        Preferences.Default.Set<string>(DeviceClientId, command.ClientId);
        return command.ClientId;
    }

    public async Task<bool> AddPosDeviceConfig(AddPosDeviceConfigCommand command, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        if (config == null)
        {
            // On first registration a new empty document is created, so adding a device needs no
            // earlier setup.
            config = new PosDeviceConfigurationDto();
        }
        else if (await config.Exist(f => f.CompanyID == command.ItemToAdd.CompanyID && f.BusinessPremiseID == command.ItemToAdd.BusinessPremiseID && f.ElectronicDeviceID == command.ItemToAdd.ElectronicDeviceID))
        {
            // A device whose company, premise and device IDs all match an existing entry is
            // rejected and nothing is saved.
            return false;
        }

        // The new device's URL becomes LastUrl, the address kept even after DeleteAllDeviceConfig
        // clears the list.
        config.LastUrl = command.ItemToAdd.Url;
        await config.AddRegisteredItem(command.ItemToAdd);
        SetConfiguration(config);
        return true;
    }

    public async Task<bool> UpdatePosDeviceConfig(UpdatePosDeviceConfigCommand command, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        if (config == null)
            return await Task.FromResult(false);

        // The item is taken straight from config's own list, so the edits below change config in
        // place and no replace step is needed before saving.
        var item = config.RegisteredItems.FirstOrDefault(f => f.CompanyID == command.CompanyID && f.BusinessPremiseID == command.BusinessPremiseID && f.ElectronicDeviceID == command.ElectronicDeviceID);
        if (item == null)
            return await Task.FromResult(false);

        item.Url = command.Url;
        item.ServerId = command.ServerId;
        config.LastUrl = command.Url;
        SetConfiguration(config);
        return await Task.FromResult(true);
    }

    public async Task<bool> AddSetCertificateConfig(AddCertificateConfigCommand command, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        if (config == null)
            return false;

        // GetDevice reads the configuration again and returns an object from that separate read,
        // so edits to it do not reach config. ReplaceRegisteredItem below swaps it into config
        // before the save.
        var device = await GetDevice(new GetDeviceQuery { BusinessPremiseID = command.BusinessPremiseID, CompanyID = command.CompanyID, ElectronicDeviceID = command.ElectronicDeviceID }, cancellationToken);
        if (device == null)
            return false;

        device.CertificateAliasID = command.CertificateID;
        device.UsesServerCertificate = command.UsesServerCertificate;

        await config.ReplaceRegisteredItem(device, f => f.CompanyID == command.CompanyID && f.BusinessPremiseID == command.BusinessPremiseID && f.ElectronicDeviceID == command.ElectronicDeviceID);
        SetConfiguration(config);

        // Keeps the running session in step when the changed device is the current one, so the new
        // certificate applies without reloading the configuration.
        if (AppContext != null && AppContext.CurrentPosDevice != null && AppContext.CurrentPosDevice.BusinessPremiseID == command.BusinessPremiseID && AppContext.CurrentPosDevice.CompanyID == command.CompanyID && AppContext.CurrentPosDevice.ElectronicDeviceID == command.ElectronicDeviceID)
        {
            AppContext.CurrentPosDevice.CertificateAliasID = command.CertificateID;
            AppContext.CurrentPosDevice.UsesServerCertificate = command.UsesServerCertificate;
        }

        return true;
    }

    public async Task<IEnumerable<PosDeviceConfigurationItemDto>> GetDeviceConfigList(GetDeviceConfigListQuery query, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        if (config == null)
            return await Task.FromResult(new List<PosDeviceConfigurationItemDto>());

        // Returns the stored list itself, or an empty list when no configuration exists, so
        // callers need not handle null.
        return await Task.FromResult(config.RegisteredItems);
    }

    public async Task<bool> DeleteAllDeviceConfig(DeleteAllPosDeviceConfigCommand command, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        if (config != null)
            SetConfiguration(new PosDeviceConfigurationDto { LastUrl = config.LastUrl });

        // Returns true even when nothing was stored.
        return await Task.FromResult(true);
    }

    public async Task<bool> DeleteDeviceConfig(RemoveRegistrationCommand request, CancellationToken cancellationToken)
    {
        var config = GetConfiguration();
        if (config != null)
        {
            // The item comes from config's own list, so removing it edits the object that is saved
            // next.
            var item = config.RegisteredItems.FirstOrDefault(f => f.CompanyID == request.CompanyID && f.BusinessPremiseID == request.BusinessPremiseID && f.ElectronicDeviceID == request.ElectronicDeviceID);
            config.RegisteredItems.Remove(item);
            SetConfiguration(config);
            return await Task.FromResult(true);
        }

        return await Task.FromResult(false);
    }

    public async Task<PosDeviceConfigurationItemDto?> GetDevice(GetDeviceQuery query, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        // Each lookup reads and deserializes the configuration again.
        if (config != null)
            return await Task.FromResult(config.RegisteredItems.Where(f => f.CompanyID == query.CompanyID && f.BusinessPremiseID == query.BusinessPremiseID && f.ElectronicDeviceID == query.ElectronicDeviceID).FirstOrDefault());

        return await Task.FromResult<PosDeviceConfigurationItemDto?>(null);
    }

    public async Task<PosDeviceConfigurationItemDto?> GetFirstDevice(GetFirstDeviceQuery query, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        if (config != null)
            return await Task.FromResult(config.RegisteredItems.FirstOrDefault());

        return await Task.FromResult<PosDeviceConfigurationItemDto?>(null);
    }

    public async Task<int> GetDeviceConfigCount(GetDeviceConfigCountQuery query, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        if (config != null)
            return await Task.FromResult(config.RegisteredItems.Count);

        return await Task.FromResult(0);
    }

    public async Task<string> GetCertificateId(GetCertificateIdCommand command, CancellationToken cancellationToken = default)
    {
        // An empty string, not null, means either no configuration or no matching device.
        if (GetConfiguration() == null)
            return await Task.FromResult("");

        var device = await GetDevice(new GetDeviceQuery { BusinessPremiseID = command.BusinessPremiseID, CompanyID = command.CompanyID, ElectronicDeviceID = command.ElectronicDeviceID }, cancellationToken);
        if (device == null)
            return await Task.FromResult("");

        return await Task.FromResult(device.CertificateAliasID);
    }

    public async Task<LicenseDto?> SetLicenseDate(SetLicenseDateCommand command, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        if (config == null)
            return null;

        var dev = await GetDevice(new GetDeviceQuery { BusinessPremiseID = command.BusinessPremiseID, CompanyID = command.CompanyID, ElectronicDeviceID = command.ElectronicDeviceID }, cancellationToken);
        if (dev == null)
            return null;

        using IServiceScope scope = ServiceScopeFactory.CreateScope();

        // The server call happens before anything is saved, so if it throws, the stored license
        // dates stay as they were.
        var response = await scope.ServiceProvider.GetRequiredService<IAuthClientService>().SetLicenseDate(command, cancellationToken);

        dev.LicenseCheckDate = response.CheckLicenseTime;
        // The block time is stored only in encrypted form: its tick count (100-nanosecond
        // intervals since DateTime.MinValue) is written as decimal text and encrypted with the
        // common key phrase.
        dev.LicenseBlockedDate = EncryptionHelper.EncryptText(response.BlockLicenseTime.Ticks.ToString(), EncryptionHelper.CommonKeyPhrase(), null);

        // dev came from a separate read inside GetDevice, so it must be swapped into config before
        // saving or the new dates would be lost.
        await config.ReplaceRegisteredItem(dev, f => f.CompanyID == command.CompanyID && f.BusinessPremiseID == command.BusinessPremiseID && f.ElectronicDeviceID == command.ElectronicDeviceID);
        SetConfiguration(config);

        // Mirrors the new dates, including the encrypted block date, onto the current device so
        // license checks in this session see them at once.
        if (AppContext != null && AppContext.CurrentPosDevice != null && AppContext.CurrentPosDevice.BusinessPremiseID == command.BusinessPremiseID && AppContext.CurrentPosDevice.CompanyID == command.CompanyID && AppContext.CurrentPosDevice.ElectronicDeviceID == command.ElectronicDeviceID)
        {
            AppContext.CurrentPosDevice.LicenseCheckDate = dev.LicenseCheckDate;
            AppContext.CurrentPosDevice.LicenseBlockedDate = dev.LicenseBlockedDate;
        }

        return response;
    }

    public async Task<bool> ClearLicenseDate(ClearLicenseDateCommand command, CancellationToken cancellationToken)
    {
        var config = GetConfiguration();
        if (config == null)
            return false;

        var dev = await GetDevice(new GetDeviceQuery { BusinessPremiseID = command.BusinessPremiseID, CompanyID = command.CompanyID, ElectronicDeviceID = command.ElectronicDeviceID }, cancellationToken);
        if (dev == null)
            return false;

        // Nulling both dates removes the license state for this device; the same replace, save and
        // mirror steps as in SetLicenseDate follow.
        dev.LicenseCheckDate = null;
        dev.LicenseBlockedDate = null;

        await config.ReplaceRegisteredItem(dev, f => f.CompanyID == command.CompanyID && f.BusinessPremiseID == command.BusinessPremiseID && f.ElectronicDeviceID == command.ElectronicDeviceID);
        SetConfiguration(config);

        if (AppContext != null && AppContext.CurrentPosDevice != null && AppContext.CurrentPosDevice.BusinessPremiseID == command.BusinessPremiseID && AppContext.CurrentPosDevice.CompanyID == command.CompanyID && AppContext.CurrentPosDevice.ElectronicDeviceID == command.ElectronicDeviceID)
        {
            AppContext.CurrentPosDevice.LicenseCheckDate = dev.LicenseCheckDate;
            AppContext.CurrentPosDevice.LicenseBlockedDate = dev.LicenseBlockedDate;
        }

        return true;
    }

    public async Task<DateTime?> GetServerTime(GetServerTimeQuery query, CancellationToken cancellationToken = default)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();

        // The scope is disposed when the method returns, after the awaited call completes.
        var serverTime = await scope.ServiceProvider.GetRequiredService<IAuthClientService>().GetServerTime(query, cancellationToken);
        return serverTime.ServerTime;
    }

    public async Task<bool> SetWarehouseUseConfig(SetWarehouseUseCommand request, CancellationToken cancellationToken)
    {
        PosDeviceConfigurationDto? config = GetConfiguration();
        // Warehouse use is set only for the device the app is currently running as; without one,
        // or without stored configuration, false is returned and the server is not called.
        var currentDevice = AppContext.CurrentPosDevice;

        if (config != null && currentDevice != null)
        {
            // AutoMapper turns the command into the query that the warehouse remote service
            // expects.
            var req = Mapper.Map<GetWarehouseUseQuery>(request);

            using IServiceScope myScope = ServiceScopeFactory.CreateScope();

            var useWarehouses = await myScope.ServiceProvider.GetRequiredService<IWarehouseRemoteService>().UsesWarehouses(req, cancellationToken);

            // Matched with Equals on the three IDs of the current device.
            var cd = config.RegisteredItems.Where(f => f.BusinessPremiseID.Equals(currentDevice.BusinessPremiseID) && f.ElectronicDeviceID.Equals(currentDevice.ElectronicDeviceID) && f.CompanyID.Equals(currentDevice.CompanyID)).FirstOrDefault();

            if (cd != null)
            {
                cd.HasWarehouses = useWarehouses;
                // The current device is updated only when a stored entry matches, yet the document
                // is saved either way.
                currentDevice.HasWarehouses = useWarehouses;
            }

            SetConfiguration(config);

            // Returns the server's answer, not whether a stored entry was found.
            return useWarehouses;
        }

        return false;
    }

    public async Task<bool> UpdateWindowConfig(UpdateWindowConfigCommand command, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        if (config != null)
        {
            // Only the size and anchor values the command supplies are changed. For example, a
            // command with Width 1024 and the other three null changes only Width.
            if (command.Width.HasValue)
                config.WindowConfiguration.Width = command.Width.Value;
            if (command.Height.HasValue)
                config.WindowConfiguration.Height = command.Height.Value;
            if (command.AnchorX.HasValue)
                config.WindowConfiguration.AnchorX = command.AnchorX.Value;
            if (command.AnchorY.HasValue)
                config.WindowConfiguration.AnchorY = command.AnchorY.Value;

            // State and kiosk mode have no optional form here and are always overwritten by the
            // command.
            config.WindowConfiguration.State = command.State;
            config.WindowConfiguration.KioskEnabled = command.Kiosk;

            SetConfiguration(config);
            return await Task.FromResult(true);
        }

        return await Task.FromResult(false);
    }

    public async Task<WindowConfigurationDto> GetWindowConfig(GetWindowConfigQuery command, CancellationToken cancellationToken = default)
    {
        var currentConfig = GetConfiguration();
        if (currentConfig != null)
        {
            return await Task.FromResult(currentConfig.WindowConfiguration);
        }
        // With nothing stored, a default window configuration is returned rather than null.
        return await Task.FromResult(new WindowConfigurationDto());
    }

    public async Task<LogType?> GetLoggingLevel(GetLoggingLevelQuery request, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        if (config == null)
            return null;

        // Null means no configuration is stored, which callers can tell apart from any stored
        // level.
        return await Task.FromResult<LogType?>(config.LoggingLevel);
    }

    public async Task<bool> SetLoggingLevel(SetLoggingLevelCommand request, CancellationToken cancellationToken = default)
    {
        // Any failure while reading, deserializing or saving is reported as false.
        try
        {
            var config = GetConfiguration();
            if (config != null)
            {
                config.LoggingLevel = request.LoggingLevel;
                SetConfiguration(config);
                return await Task.FromResult(true);
            }

            return await Task.FromResult(false);
        }
        catch (Exception)
        {
            return await Task.FromResult(false);
        }
    }

    public async Task<bool> SetClientVersion(SetClientVersionCommand command, CancellationToken cancellationToken = default)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();

        // Waits on the auth client's task with .Result inside the scope, then wraps the value in a
        // completed task; a failure surfaces as the exception .Result throws.
        return await Task.FromResult(scope.ServiceProvider.GetRequiredService<IAuthClientService>().SetClientVersion(command, cancellationToken).Result);
    }

    public async Task<ItemCopyDocumentType?> GetItemCopyDocumentType(GetItemCopyDocumentTypeQuery query, CancellationToken cancellationToken = default)
    {
        var config = GetConfiguration();
        if (config == null)
            return null;

        return await Task.FromResult<ItemCopyDocumentType?>(config.DocumentType);
    }

    public async Task<bool> SetItemCopyDocumentType(SetItemCopyDocumentTypeCommand request, CancellationToken cancellationToken = default)
    {
        try
        {
            var config = GetConfiguration();
            if (config != null)
            {
                config.DocumentType = request.DocumentType;
                SetConfiguration(config);
                return await Task.FromResult(true);
            }

            return await Task.FromResult(false);
        }
        catch (Exception)
        {
            return await Task.FromResult(false);
        }
    }

    /// <summary>
    /// Points LastUrl and every registered device at one server address, so all devices switch
    /// server together.
    /// </summary>
    public async Task<bool> SetUrlConfiguration(SetUrlCommand command, CancellationToken cancellationToken = default)
    {
        try
        {
            var config = GetConfiguration();
            if (config != null)
            {
                config.LastUrl = command.URL;
                foreach (var item in config.RegisteredItems)
                {
                    item.Url = command.URL;
                }
                SetConfiguration(config);
                return await Task.FromResult(true);
            }

            return await Task.FromResult(false);
        }
        catch
        {
            return await Task.FromResult(false);
        }
    }

    public async Task<bool> RefreshDeviceRegistration(RegisterDeviceDto device)
    {
        try
        {
            var config = GetConfiguration();
            if (config != null)
            {
                // Finds the stored entry by the server's identifiers; the copy below refreshes
                // names, VAT number, warehouse and branch office details from the server record.
                var item = config.RegisteredItems.FirstOrDefault(f => f.CompanyID.Equals(device.CompanyID) && f.BusinessPremiseID.Equals(device.BusinessPremiseID) && f.ElectronicDeviceID.Equals(device.ElectronicDeviceID));
                if (item != null)
                {
                    item.BusinessPremiseID = device.BusinessPremiseID;
                    item.CompanyID = device.CompanyID;
                    item.CompanyName = device.CompanyName;
                    item.DefaultPriceSegment = device.DefaultPriceSegment;
                    item.ElectronicDeviceID = device.ElectronicDeviceID;
                    item.IsCertificatePasswordEncrypted = device.IsCertificatePasswordEncrypted;
                    item.PosDeviceName = device.Name;
                    item.RegisterId = device.RegisterId;
                    item.VATNumber = device.CompanyVAT;
                    item.WarehouseCode = device.WarehouseCode;
                    item.WarehouseName = device.WarehouseName;
                    // BranchOffice arrives as a JSON string and is parsed here; a parse failure is
                    // caught below and returns false before anything is saved.
                    item.BranchOffice = JsonSerializer.Deserialize<BranchOfficeDto>(device.BranchOffice);
                    SetConfiguration(config);
                }

                // Returns true whenever a configuration exists, even if no stored entry matched
                // and nothing was saved.
                return await Task.FromResult(true);
            }

            return await Task.FromResult(false);
        }
        catch
        {
            return await Task.FromResult(false);
        }
    }

    public async Task<bool> SetLastRegisterSyncTime(SetLastRegisterSyncTimeCommand command, CancellationToken cancellationToken = default)
    {
        try
        {
            var config = GetConfiguration();
            if (config != null)
            {
                var device = await GetDevice(new GetDeviceQuery { BusinessPremiseID = command.BusinessPremiseID, CompanyID = command.CompanyID, ElectronicDeviceID = command.ElectronicDeviceID }, cancellationToken);
                // If no device matches, this write throws on null and the catch below returns
                // false without saving.
                device!.LastRegisterSyncTime = command.LastRegisterSyncTime;

                await config.ReplaceRegisteredItem(device, f => f.CompanyID == command.CompanyID && f.BusinessPremiseID == command.BusinessPremiseID && f.ElectronicDeviceID == command.ElectronicDeviceID);
                SetConfiguration(config);
                return await Task.FromResult(true);
            }

            return await Task.FromResult(false);
        }
        catch
        {
            return await Task.FromResult(false);
        }
    }

    public async Task<DateTime?> GetLastRegisterSyncTime(GetLastRegisterSyncTimeQuery request, CancellationToken cancellationToken = default)
    {
        try
        {
            if (GetConfiguration() != null)
            {
                var device = await GetDevice(new GetDeviceQuery { BusinessPremiseID = request.BusinessPremiseID, CompanyID = request.CompanyID, ElectronicDeviceID = request.ElectronicDeviceID }, cancellationToken);
                // DateTime.MinValue means no sync was recorded and is returned as null. A missing
                // device throws here, and the catch below turns that into null as well.
                if (device!.LastRegisterSyncTime == DateTime.MinValue)
                    return await Task.FromResult<DateTime?>(null);

                return await Task.FromResult<DateTime?>(device.LastRegisterSyncTime);
            }

            return await Task.FromResult<DateTime?>(null);
        }
        catch
        {
            return await Task.FromResult<DateTime?>(null);
        }
    }
}
