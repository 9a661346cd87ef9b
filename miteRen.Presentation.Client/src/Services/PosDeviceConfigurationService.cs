/*
 * Keeps the POS client's local configuration: one PosDeviceConfiguration object holding the
 * registered devices, each keyed by company, business premise and electronic device id, plus
 * window, logging, document type, URL and log archive settings. Each method that uses the
 * configuration reads it fresh from the device-level configuration service, changes it and writes
 * the whole object back through SetConfiguration, so this class keeps no configuration state
 * between calls. Several device edits also copy the change onto AppContext.CurrentPosDevice after
 * saving, so the running device matches the stored item. License, server time, client version and
 * warehouse calls go to remote services resolved from a new DI scope per call; where a local write
 * follows, the remote call comes first.
 */
using AutoMapper;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Core.Application.Client.Features.Certificate.DTOs;
using miteRen.Core.Application.Client.Features.PosAppContext.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Warehouse.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Helpers;
using miteRen.Device.Common.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using IPosDeviceConfigurationService = miteRen.Core.Application.Client.Services.IPosDeviceConfigurationService;

namespace miteRen.Presentation.Client.Services
{
    public class PosDeviceConfigurationService : IPosDeviceConfigurationService
    {
        public const string PosDeviceConfiguration = "PosDeviceConfiguration";

        /// <summary>
        /// Two interfaces share the name IPosDeviceConfigurationService: the alias at the top of
        /// the file makes the unqualified name the application-layer interface this class
        /// implements, while the last parameter is the device-level store it wraps, so that one is
        /// written with its full namespace.
        /// </summary>
        public PosDeviceConfigurationService(IServiceScopeFactory serviceScopeFactory,
            IPosAppContext appContext,
            IMapper mapper,
            Device.Common.Interfaces.IPosDeviceConfigurationService posDeviceConfigurationService)
        {
            ServiceScopeFactory = serviceScopeFactory;
            AppContext = appContext;
            Mapper = mapper;
            DeviceConfigurationService = posDeviceConfigurationService;
        }

        /// <summary>
        /// Used only to open a short-lived scope per remote call, so scoped services such as
        /// IAuthClientService and IWarehouseRemoteService are never held by this service.
        /// </summary>
        public IServiceScopeFactory ServiceScopeFactory { get; }

        /// <summary>
        /// Holds CurrentPosDevice, the running device that several methods patch by id match after
        /// they save.
        /// </summary>
        public IPosAppContext AppContext { get; }
        public IMapper Mapper { get; }
        /// <summary>
        /// The only store this class reads and writes; the client id lives here too, outside the
        /// configuration object.
        /// </summary>
        public Device.Common.Interfaces.IPosDeviceConfigurationService DeviceConfigurationService { get; }

        /// <summary>
        /// Reads the configuration again on every call and may return null when nothing is stored
        /// yet, so each caller checks for null before using it.
        /// </summary>
        private PosDeviceConfiguration? GetConfiguration()
        {
            return DeviceConfigurationService.GetConfiguration();
        }

        /// <summary>
        /// Always writes the whole configuration object; changes made on an object from
        /// GetConfiguration are stored by this class only when that object is passed back here.
        /// </summary>
        private void SetConfiguration(PosDeviceConfiguration config)
        {
            DeviceConfigurationService.SetConfiguration(config);
        }

        // The interface hands out DTOs; the methods below work on the stored models.
        async Task<PosDeviceConfigurationDto> IPosDeviceConfigurationService.GetConfiguration(GetConfigurationsQuery query, CancellationToken cancellationToken) => Mapper.Map<PosDeviceConfigurationDto>(await GetConfiguration(query, cancellationToken));
        /// <summary>
        /// The item list is mapped into a List of DTOs, so callers receive the mapped objects
        /// rather than the stored items.
        /// </summary>
        async Task<IEnumerable<PosDeviceConfigurationItemDto>> IPosDeviceConfigurationService.GetDeviceConfigList(GetDeviceConfigListQuery query, CancellationToken cancellationToken) => Mapper.Map<List<PosDeviceConfigurationItemDto>>(await GetDeviceConfigList(query, cancellationToken));
        async Task<PosDeviceConfigurationItemDto> IPosDeviceConfigurationService.GetDevice(GetDeviceQuery query, CancellationToken cancellationToken) => Mapper.Map<PosDeviceConfigurationItemDto>(await GetDevice(query, cancellationToken));
        async Task<PosDeviceConfigurationItemDto> IPosDeviceConfigurationService.GetFirstDevice(GetFirstDeviceQuery query, CancellationToken cancellationToken) => Mapper.Map<PosDeviceConfigurationItemDto>(await GetFirstDevice(query, cancellationToken));
        async Task<WindowConfigurationDto> IPosDeviceConfigurationService.GetWindowConfig(GetWindowConfigQuery query, CancellationToken cancellationToken) => Mapper.Map<WindowConfigurationDto>(await GetWindowConfig(query, cancellationToken));

        #region CLIENT ID

        /// <summary>
        /// Wraps the synchronous read in a completed task; the result is null when no configuration
        /// is stored.
        /// </summary>
        public Task<PosDeviceConfiguration?> GetConfiguration(GetConfigurationsQuery query, CancellationToken cancellationToken = default)
        {
            return Task.FromResult<PosDeviceConfiguration?>(GetConfiguration());
        }

        /// <summary>
        /// Reads the client id straight from the device service, so this works even when no
        /// PosDeviceConfiguration has been stored.
        /// </summary>
        public Task<string> GetClientId(GetClientIdQuery query, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(DeviceConfigurationService.GetClientId());
        }

        public async Task<bool> GetDeviceConfigExistByServerId(GetDeviceConfigExistByServerIdQuery query, CancellationToken cancellationToken = default)
        {
            var config = GetConfiguration();
            // An absent configuration means no device can carry the server id, so false is
            // returned.
            if (config == null)
            {
                return false;
            }
            // Only ServerId is compared here, unlike the company, premise and device id triple
            // used by the other lookups.
            return await config.Exist(f => f.ServerId == query.ServerId);
        }

        public async Task<string?> InitializeClientId(InitializeClientIdCommand command, CancellationToken cancellationToken = default)
        {
            // With CheckExisting true and a stored id of "A", a command carrying "B" returns "A"
            // and stores nothing; with CheckExisting not true, "B" overwrites "A" and is returned.
            if (command.CheckExisting == true)
            {
                var existing = await GetClientId(new GetClientIdQuery(), cancellationToken);
                if (!string.IsNullOrEmpty(existing))
                {
                    return existing;
                }
            }
            // An empty stored id does not count as existing, so it is replaced by the command's
            // id.
            DeviceConfigurationService.SetClientId(command.ClientId);
            return command.ClientId;
        }
        #endregion CLIENT ID

        #region DEVICE CONFIGURATION

        /// <summary>
        /// Adds a device unless one with the same company, premise and device id is already
        /// registered; it returns false on a duplicate and true once the item is saved.
        /// </summary>
        public async Task<bool> AddPosDeviceConfig(AddPosDeviceConfigCommand command, CancellationToken cancellationToken = default)
        {
            var config = GetConfiguration();
            if (config == null)
            {
                // A first registration starts from a new configuration, which has no items, so the
                // duplicate check is skipped.
                config = new PosDeviceConfiguration();
            }
            else if (await config.Exist(f =>
                f.CompanyID == command.ItemToAdd.CompanyID
                && f.BusinessPremiseID == command.ItemToAdd.BusinessPremiseID
                && f.ElectronicDeviceID == command.ItemToAdd.ElectronicDeviceID))
            {
                return false;
            }
            // LastUrl is set only after the duplicate check passes, so a rejected add leaves the
            // remembered server address unchanged.
            config.LastUrl = command.ItemToAdd.Url;
            // AutoMapper turns the incoming DTO into the stored item model; the configuration,
            // including the new LastUrl, is then written in one SetConfiguration call.
            config.AddRegisteredItem(Mapper.Map<PosDeviceConfigurationItem>(command.ItemToAdd));
            SetConfiguration(config);
            return true;
        }

        /// <summary>
        /// Changes only Url and ServerId of an existing device, plus LastUrl; names, certificate
        /// and license fields stay as they are, and false means there is no configuration or no
        /// matching device.
        /// </summary>
        public Task<bool> UpdatePosDeviceConfig(UpdatePosDeviceConfigCommand command, CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg == null)
            {
                return Task.FromResult(false);
            }
            // Devices are keyed by the triple of company, premise and device id; only the first
            // match is updated.
            var existing = cfg.RegisteredItems.FirstOrDefault(f => f.CompanyID == command.CompanyID
                    && f.BusinessPremiseID == command.BusinessPremiseID
                    && f.ElectronicDeviceID == command.ElectronicDeviceID);
            if (existing == null)
            {
                return Task.FromResult(false);
            }
            existing.Url = command.Url;
            existing.ServerId = command.ServerId;
            // Keeps LastUrl equal to the URL most recently written for a device.
            cfg.LastUrl = command.Url;
            SetConfiguration(cfg);
            return Task.FromResult(true);
        }

		/// <summary>
		/// Not async and takes no cancellation token; any exception, including one from the store
		/// write, is caught and reported as false.
		/// </summary>
		public Task<bool> SetDefaultPriceSegment(string companyId, string businessPremiseId, string electronicDeviceId, string? priceSegment)
		{
			try
			{
				var cfg = GetConfiguration();
				// With no configuration, existing stays null through the null-conditional chain,
				// so the method returns false.
				var existing = cfg?.RegisteredItems.FirstOrDefault(item =>
					item.CompanyID == companyId &&
					item.BusinessPremiseID == businessPremiseId &&
					item.ElectronicDeviceID == electronicDeviceId);

				if (existing == null)
				{
					return Task.FromResult(false);
				}

				// Update in configuration
				if (existing.DefaultPriceSegment != priceSegment)
				{
					existing.DefaultPriceSegment = priceSegment;
					// The write is skipped when the segment is unchanged; cfg cannot be null here
					// because existing was found through it.
					SetConfiguration(cfg!);
				}

				// Update in current device context if it's the current device
				var currentDevice = AppContext.CurrentPosDevice;
				// The running device is matched by the three ids, not by reference, and is updated
				// even when the stored value was already equal; true is returned in both cases.
				if (currentDevice != null &&
					currentDevice.CompanyID == companyId &&
					currentDevice.BusinessPremiseID == businessPremiseId &&
					currentDevice.ElectronicDeviceID == electronicDeviceId)
				{
					currentDevice.DefaultPriceSegment = priceSegment;
				}

				return Task.FromResult(true);
			}
			catch
			{
				return Task.FromResult(false);
			}
		}

        /// <summary>
        /// Sets the certificate alias and the server-certificate flag on one device, saves, and
        /// mirrors both onto the running device; false means no configuration or no matching
        /// device.
        /// </summary>
        public async Task<bool> AddSetCertificateConfig(AddCertificateConfigCommand command,
            CancellationToken cancellationToken = default)
        {
            var config = GetConfiguration();
            if (config == null)
            {
                return false;
            }
            // GetDevice reads the configuration again, so dev comes from a second read, not from
            // config.
            var dev = await GetDevice(new GetDeviceQuery
            {
                BusinessPremiseID = command.BusinessPremiseID,
                CompanyID = command.CompanyID,
                ElectronicDeviceID = command.ElectronicDeviceID
            },
                cancellationToken);
            if (dev == null)
            {
                return false;
            }
            // GetDevice returns the item from a configuration read of its own, so the change is
            // copied into this config through ReplaceRegisteredItem before it is saved.
            dev.CertificateAliasID = command.CertificateID;
            dev.UsesServerCertificate = command.UsesServerCertificate;
            // The item is replaced by the same id triple used to find it, so only that device's
            // entry changes.
            config.ReplaceRegisteredItem(dev, f => f.CompanyID == command.CompanyID
                && f.BusinessPremiseID == command.BusinessPremiseID
                && f.ElectronicDeviceID == command.ElectronicDeviceID);
            SetConfiguration(config);
            
            // Update current device context if this is the current device
            if (AppContext != null && AppContext.CurrentPosDevice != null && 
                AppContext.CurrentPosDevice.BusinessPremiseID == command.BusinessPremiseID &&
                AppContext.CurrentPosDevice.CompanyID == command.CompanyID &&
                AppContext.CurrentPosDevice.ElectronicDeviceID == command.ElectronicDeviceID)
            {
                // The command values are copied onto the running device, so it matches the saved
                // item without being reloaded.
                AppContext.CurrentPosDevice.CertificateAliasID = command.CertificateID;
                AppContext.CurrentPosDevice.UsesServerCertificate = command.UsesServerCertificate;
            }
            
            return true;
        }

        /// <summary>
        /// Returns the RegisteredItems collection of this read as it is; the DTO mapping happens in
        /// the explicit interface member.
        /// </summary>
        public async Task<IEnumerable<PosDeviceConfigurationItem?>> GetDeviceConfigList(GetDeviceConfigListQuery query,
            CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg == null)
            {
                // An absent configuration gives an empty list rather than null.
                return await Task.FromResult(new List<PosDeviceConfigurationItem?>());
            }
            return await Task.FromResult(cfg.RegisteredItems);
        }

        /// <summary>
        /// Resets the whole stored configuration while keeping the last server address, and reports
        /// success whether or not anything was stored.
        /// </summary>
        public Task<bool> DeleteAllDeviceConfig(DeleteAllPosDeviceConfigCommand command,
            CancellationToken cancellationToken = default)
        {
            var existingConfig = GetConfiguration();
            // With no stored configuration nothing is written, and the call still reports success.
            if (existingConfig != null)
            {
                // Clearing devices keeps only LastUrl, so the next registration can still offer
                // the last server address; client id and other settings held by the device service
                // are not touched here.
                var cfg = new PosDeviceConfiguration { LastUrl = existingConfig.LastUrl };
                // Apart from LastUrl, every member of the written object holds whatever a new
                // PosDeviceConfiguration starts with, so window, logging, document type and
                // archive settings go back to those values as well.
                SetConfiguration(cfg);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Removes the first device matching the id triple and saves; false means there is no
        /// configuration or no match, and nothing is written in that case.
        /// </summary>
        public Task<bool> DeleteDeviceConfig(RemoveRegistrationCommand request,
            CancellationToken cancellationToken)
        {
            var cfg = GetConfiguration();
            if (cfg != null)
            {
                var existing = cfg.RegisteredItems.FirstOrDefault(f =>
                    f.CompanyID == request.CompanyID &&
                    f.BusinessPremiseID == request.BusinessPremiseID &&
                    f.ElectronicDeviceID == request.ElectronicDeviceID);
                if (existing != null)
                {
                    // Removing from the collection changes only this read, which the next line
                    // saves.
                    cfg.RegisteredItems.Remove(existing);
                    SetConfiguration(cfg);
                    return Task.FromResult(true);
                }
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// The shared lookup used by the certificate, license and sync methods: it returns the
        /// first item matching all three ids, or null when there is no configuration or no match.
        /// </summary>
        public Task<PosDeviceConfigurationItem?> GetDevice(GetDeviceQuery query, CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg != null)
            {
                return Task.FromResult(cfg.RegisteredItems.FirstOrDefault(f =>
                    f.CompanyID == query.CompanyID &&
                    f.BusinessPremiseID == query.BusinessPremiseID &&
                    f.ElectronicDeviceID == query.ElectronicDeviceID));
            }
            return Task.FromResult<PosDeviceConfigurationItem?>(null);
        }

        /// <summary>
        /// Returns whatever item comes first in RegisteredItems, or null when there is no
        /// configuration or the list is empty.
        /// </summary>
        public Task<PosDeviceConfigurationItem?> GetFirstDevice(GetFirstDeviceQuery query, CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg != null)
            {
                return Task.FromResult(cfg.RegisteredItems.FirstOrDefault());
            }
            return Task.FromResult<PosDeviceConfigurationItem?>(null);
        }

        /// <summary>
        /// An absent configuration and an empty device list both give 0.
        /// </summary>
        public Task<int> GetDeviceConfigCount(GetDeviceConfigCountQuery query, CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg != null)
            {
                return Task.FromResult(cfg.RegisteredItems.Count);
            }
            return Task.FromResult(0);
        }
        #endregion DEVICE CONFIGURATION

        #region CERTIFICATE CONFIGURATION

        /// <summary>
        /// Gives "" when there is no configuration or no matching device, and otherwise the
        /// device's CertificateAliasID, which may itself be null.
        /// </summary>
        public async Task<string?> GetCertificateId(GetCertificateIdCommand command, CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg == null)
            {
                // An absent configuration or device gives an empty string, while a found device
                // may still give a null alias.
                return await Task.FromResult("");
            }
            var dev = await GetDevice(new GetDeviceQuery
            {
                BusinessPremiseID = command.BusinessPremiseID,
                CompanyID = command.CompanyID,
                ElectronicDeviceID = command.ElectronicDeviceID
            }, cancellationToken);
            if (dev == null)
            {
                return await Task.FromResult("");
            }
            return await Task.FromResult(dev.CertificateAliasID);
        }

        /// <summary>
        /// Null means no configuration or no device; otherwise the DTO carries the alias, which may
        /// be null, and the server-certificate flag.
        /// </summary>
        public async Task<CertificateInfoDto?> GetCertificate(GetCertificateQuery command, CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg == null)
            {
                return null;
            }
            var dev = await GetDevice(new GetDeviceQuery
            {
                BusinessPremiseID = command.BusinessPremiseID,
                CompanyID = command.CompanyID,
                ElectronicDeviceID = command.ElectronicDeviceID
            }, cancellationToken);
            if (dev == null)
            {
                return null;
            }
            return new CertificateInfoDto { AliasOrId = dev.CertificateAliasID, IsServerCertificate = dev.UsesServerCertificate};
        }
        #endregion CERTIFICATE CONFIGURATION

        #region LICENSE
        /// <summary>
        /// Returns null without calling the server when there is no configuration or no matching
        /// device; otherwise it sets the server's license dates on the stored device and on the
        /// running device, and returns the server's DTO.
        /// </summary>
        public async Task<LicenseDto?> SetLicenseDate(SetLicenseDateCommand command, CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg == null)
            {
                return null;
            }
            var dev = await GetDevice(new GetDeviceQuery
            {
                BusinessPremiseID = command.BusinessPremiseID,
                CompanyID = command.CompanyID,
                ElectronicDeviceID = command.ElectronicDeviceID
            }, cancellationToken);
            if (dev == null)
            {
                return null;
            }
            // The auth client is resolved from a fresh scope per call because this service holds
            // only the scope factory; the scope is disposed when the method returns.
            using var scope = ServiceScopeFactory.CreateScope();
            var authClientService = scope.ServiceProvider.GetRequiredService<IAuthClientService>();
            // The returned DTO is used directly, so a null result from the auth service would fail
            // on the next line.
            var dto = await authClientService.SetLicenseDate(command, cancellationToken);
            // The server call runs first, so if it throws, nothing in the stored configuration or
            // the device context has changed.
            dev.LicenseCheckDate = dto.CheckLicenseTime;
            // The blocked date is stored as the encrypted tick count of BlockLicenseTime, not as a
            // DateTime, so readers must decrypt and parse ticks; for example a block time with
            // 638000000000000000 ticks is stored as the encrypted form of the text
            // "638000000000000000".
            dev.LicenseBlockedDate = EncryptionHelper.EncryptText(dto.BlockLicenseTime.Ticks.ToString(), EncryptionHelper.CommonKeyPhrase());
            // Both license fields are written back in one replace and one save.
            cfg.ReplaceRegisteredItem(dev, f => f.CompanyID == command.CompanyID
                && f.BusinessPremiseID == command.BusinessPremiseID
                && f.ElectronicDeviceID == command.ElectronicDeviceID);
            SetConfiguration(cfg);
            
            // Update current device context if this is the current device
            if (AppContext != null && AppContext.CurrentPosDevice != null && 
                AppContext.CurrentPosDevice.BusinessPremiseID == command.BusinessPremiseID &&
                AppContext.CurrentPosDevice.CompanyID == command.CompanyID &&
                AppContext.CurrentPosDevice.ElectronicDeviceID == command.ElectronicDeviceID)
            {
                // The running device receives the same encrypted blocked-date string as the stored
                // item, not the plain DateTime.
                AppContext.CurrentPosDevice.LicenseCheckDate = dev.LicenseCheckDate;
                AppContext.CurrentPosDevice.LicenseBlockedDate = dev.LicenseBlockedDate;
            }
            // The caller gets the server's DTO, whose BlockLicenseTime is still a plain DateTime.
            return dto;
        }

        /// <summary>
        /// Returns false when there is no configuration or no matching device, and true once both
        /// dates are cleared and saved.
        /// </summary>
        public async Task<bool> ClearLicenseDate(ClearLicenseDateCommand command, CancellationToken cancellationToken)
        {
            var cfg = GetConfiguration();
            if (cfg == null)
            {
                return false;
            }
            var dev = await GetDevice(new GetDeviceQuery
            {
                BusinessPremiseID = command.BusinessPremiseID,
                CompanyID = command.CompanyID,
                ElectronicDeviceID = command.ElectronicDeviceID
            }, cancellationToken);
            if (dev == null)
            {
                return false;
            }
            // Both license dates are cleared together, and the running device is cleared as well,
            // so a later check sees no licence state at all.
            dev.LicenseCheckDate = null;
            dev.LicenseBlockedDate = null;
            // The cleared item replaces the stored entry with the same id triple before the whole
            // configuration is saved.
            cfg.ReplaceRegisteredItem(dev, f => f.CompanyID == command.CompanyID
                && f.BusinessPremiseID == command.BusinessPremiseID
                && f.ElectronicDeviceID == command.ElectronicDeviceID);
            SetConfiguration(cfg);
            
            // Update current device context if this is the current device
            if (AppContext != null && AppContext.CurrentPosDevice != null && 
                AppContext.CurrentPosDevice.BusinessPremiseID == command.BusinessPremiseID &&
                AppContext.CurrentPosDevice.CompanyID == command.CompanyID &&
                AppContext.CurrentPosDevice.ElectronicDeviceID == command.ElectronicDeviceID)
            {
                AppContext.CurrentPosDevice.LicenseCheckDate = dev.LicenseCheckDate;
                AppContext.CurrentPosDevice.LicenseBlockedDate = dev.LicenseBlockedDate;
            }
            
            // True here means the stored device was cleared, whether or not it was the running
            // device.
            return true;
        }

        #endregion LICENSE

        #region SERVER TIME
        /// <summary>
        /// Reads nothing locally: it asks the auth service for the server time through a scope that
        /// await using disposes asynchronously, and passes ServerTime on unchanged, null included.
        /// </summary>
        public async Task<DateTime?> GetServerTime(GetServerTimeQuery query, CancellationToken cancellationToken = default)
        {
            await using var scope = ServiceScopeFactory.CreateAsyncScope();
            var authClientService = scope.ServiceProvider.GetRequiredService<IAuthClientService>();
            var dto = await authClientService.GetServerTime(query, cancellationToken);
            return dto.ServerTime;
        }
        #endregion SERVER TIME

        /// <summary>
        /// Asks the warehouse service whether the running device uses warehouses and stores the
        /// answer; with no configuration or no running device it returns false without any remote
        /// call.
        /// </summary>
        public async Task<bool> SetWarehouseUseConfig(SetWarehouseUseCommand request, CancellationToken cancellationToken)
        {
            var cfg = GetConfiguration();
            // Only the current device is updated; the request decides which warehouse answer the
            // server returns.
            var device = AppContext.CurrentPosDevice;
            if (cfg != null && device != null)
            {
                // AutoMapper turns the command into the query type the warehouse service expects.
                var usesWarehouseRequest = Mapper.Map<GetWarehouseUseQuery>(request);
                await using var scope = ServiceScopeFactory.CreateAsyncScope();
                var warehouseService = scope.ServiceProvider.GetRequiredService<IWarehouseRemoteService>();
                // The remote call is made before any local write, so a failed call leaves the
                // stored flag unchanged.
                var useConfig = await warehouseService.UsesWarehouses(usesWarehouseRequest, cancellationToken);
                // The stored item is matched by the running device's ids, not by ids in the
                // request.
                var existingDevice = cfg.RegisteredItems.Where(f => f.BusinessPremiseID.Equals(device.BusinessPremiseID) &&
                                                                    f.ElectronicDeviceID.Equals(device.ElectronicDeviceID) &&
                                                                    f.CompanyID.Equals(device.CompanyID)).FirstOrDefault();
                if (existingDevice != null)
                {
                    // The stored item and the running device are set together, so they hold the
                    // same flag after the save.
                    existingDevice.HasWarehouses = useConfig;
                    device.HasWarehouses = useConfig;
                }
                // The configuration is saved even when the current device is not among the
                // registered items; in that case the value is still returned but nothing is
                // stored.
                SetConfiguration(cfg);
                // The remote answer is returned even when no stored item matched.
                return useConfig;
            }
            return false;
        }

        #region WINDOW CONFIGURATION
        /// <summary>
        /// Applies a window layout change and saves; false means there is no configuration, and no
        /// defaults are created in that case.
        /// </summary>
        public Task<bool> UpdateWindowConfig(UpdateWindowConfigCommand command, CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg != null)
            {
                // Size and anchor are changed only when given, but State and Kiosk are always
                // overwritten, so callers must always send them.
                if (command.Width.HasValue)
                {
                    // For example, a command with Width 1024 and no Height changes the width to
                    // 1024 and leaves the stored height as it was.
                    cfg.WindowConfiguration.Width = command.Width.Value;
                }
                if (command.Height.HasValue)
                {
                    cfg.WindowConfiguration.Height = command.Height.Value;
                }
                if (command.AnchorX.HasValue)
                {
                    cfg.WindowConfiguration.AnchorX = command.AnchorX.Value;
                }
                if (command.AnchorY.HasValue)
                {
                    cfg.WindowConfiguration.AnchorY = command.AnchorY.Value;
                }
                // State and Kiosk have no value check, so whatever the command holds replaces the
                // stored values.
                cfg.WindowConfiguration.State = command.State;
                cfg.WindowConfiguration.KioskEnabled = command.Kiosk;
                SetConfiguration(cfg);
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Returns the WindowConfiguration object of this read.
        /// </summary>
        public Task<WindowConfiguration> GetWindowConfig(GetWindowConfigQuery command, CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg != null)
            {
                return Task.FromResult(cfg.WindowConfiguration);
            }
            // With no stored configuration a new default layout is returned and never saved.
            return Task.FromResult(new WindowConfiguration());
        }

        /// <summary>
        /// Null means no configuration is stored; otherwise the stored level is returned as it is.
        /// </summary>
        public async Task<LogType?> GetLoggingLevel(GetLoggingLevelQuery request, CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg == null)
            {
                return null;
            }
            return await Task.FromResult(cfg.LoggingLevel);
        }

        /// <summary>
        /// False means no configuration or any exception during the read or the write; the level is
        /// stored without validation.
        /// </summary>
        public Task<bool> SetLoggingLevel(SetLoggingLevelCommand request, CancellationToken cancellationToken = default)
        {
            try
            {
                var cfg = GetConfiguration();
                if (cfg != null)
                {
                    cfg.LoggingLevel = request.LoggingLevel;
                    SetConfiguration(cfg);
                    return Task.FromResult(true);
                }
                return Task.FromResult(false);
            }
            catch (Exception)
            {
                return Task.FromResult(false);
            }
        }
        #endregion WINDOW CONFIGURATION

        /// <summary>
        /// Purely remote: the client version goes to the auth service, and its boolean is passed
        /// back without touching the local configuration.
        /// </summary>
        public async Task<bool> SetClientVersion(SetClientVersionCommand command, CancellationToken cancellationToken = default)
        {
            await using var scope = ServiceScopeFactory.CreateAsyncScope();
            var authClientService = scope.ServiceProvider.GetRequiredService<IAuthClientService>();
            return await authClientService.SetClientVersion(command, cancellationToken);
        }

        /// <summary>
        /// Null means no configuration is stored, so callers cannot tell it apart from a stored
        /// null value, should the model allow one.
        /// </summary>
        public async Task<ItemCopyDocumentType?> GetItemCopyDocumentType(GetItemCopyDocumentTypeQuery query, CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg == null)
            {
                return null;
            }
            return await Task.FromResult(cfg.DocumentType);
        }

        /// <summary>
        /// Same pattern as SetLoggingLevel: false for no configuration or any exception, true after
        /// the save.
        /// </summary>
        public Task<bool> SetItemCopyDocumentType(SetItemCopyDocumentTypeCommand request, CancellationToken cancellationToken = default)
        {
            try
            {
                var cfg = GetConfiguration();
                if (cfg != null)
                {
                    cfg.DocumentType = request.DocumentType;
                    SetConfiguration(cfg);
                    return Task.FromResult(true);
                }
                return Task.FromResult(false);
            }
            catch (Exception)
            {
                return Task.FromResult(false);
            }
        }

        #region URL Configuration
        /// <summary>
        /// Returns false when no configuration exists or any exception occurs, and true after the
        /// save.
        /// </summary>
        public Task<bool> SetUrlConfiguration(SetUrlCommand command, CancellationToken cancellationToken = default)
        {
            try
            {
                var cfg = GetConfiguration();
                if (cfg != null)
                {
                    // LastUrl is set as well, so a later registration sees the same address as the
                    // existing devices.
                    cfg.LastUrl = command.URL;
                    // Every registered device is pointed at the new server address, not just the
                    // current one, so all devices share a single URL afterwards.
                    foreach (var item in cfg.RegisteredItems)
                    {
                        item.Url = command.URL;
                    }
                    SetConfiguration(cfg);
                    return Task.FromResult(true);
                }
                return Task.FromResult(false);
            }
            catch
            {
                return Task.FromResult(false);
            }
        }
        #endregion URL Configuration

        /// <summary>
        /// Not async and takes no cancellation token; any exception during the lookup or the save
        /// gives false.
        /// </summary>
        public Task<bool> RefreshDeviceRegistration(RegisterDeviceDto device)
        {
            try
            {
                var cfg = GetConfiguration();
                if (cfg != null)
                {
                    // Matching uses the incoming ids, so the id assignments below rewrite the same
                    // values; only names, VAT, register id, price segment and certificate flag
                    // really change.
                    var existing = cfg.RegisteredItems.FirstOrDefault(f => f.CompanyID.Equals(device.CompanyID) &&
                                                                           f.BusinessPremiseID.Equals(device.BusinessPremiseID) &&
                                                                           f.ElectronicDeviceID.Equals(device.ElectronicDeviceID));
                    if (existing != null)
                    {
                        existing.BusinessPremiseID = device.BusinessPremiseID;
                        existing.CompanyID = device.CompanyID;
                        existing.CompanyName = device.CompanyName;
                        existing.DefaultPriceSegment = device.DefaultPriceSegment;
                        existing.ElectronicDeviceID = device.ElectronicDeviceID;
                        existing.IsCertificatePasswordEncrypted = device.IsCertificatePasswordEncrypted;
                        // The DTO field names differ from the model: Name goes to PosDeviceName
                        // and CompanyVAT to VATNumber.
                        existing.PosDeviceName = device.Name;
                        existing.RegisterId = device.RegisterId;
                        existing.VATNumber = device.CompanyVAT;
                        // Url, ServerId, certificate alias, license dates, HasWarehouses and
                        // LastRegisterSyncTime are not in the DTO copy and keep their stored
                        // values.
                        SetConfiguration(cfg);
                    }
                    // True is returned when the configuration exists even if the device was not
                    // found and nothing was written.
                    return Task.FromResult(true);
                }
                return Task.FromResult(false);
            }
            catch
            {
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Stores the sync time on one device; false means no configuration, no matching device or
        /// an exception, and the running device context is not updated here.
        /// </summary>
        public async Task<bool> SetLastRegisterSyncTime(SetLastRegisterSyncTimeCommand command, CancellationToken cancellationToken = default)
        {
            try
            {
                var cfg = GetConfiguration();
                if (cfg != null)
                {
                    var dev = await GetDevice(new GetDeviceQuery
                    {
                        BusinessPremiseID = command.BusinessPremiseID,
                        CompanyID = command.CompanyID,
                        ElectronicDeviceID = command.ElectronicDeviceID
                    }, cancellationToken);
                    if (dev != null)
                    {
                        dev.LastRegisterSyncTime = command.LastRegisterSyncTime;
                        // The device found by GetDevice replaces the entry with the same ids in
                        // this read, which is then saved.
                        cfg.ReplaceRegisteredItem(dev, f => f.CompanyID == command.CompanyID
                            && f.BusinessPremiseID == command.BusinessPremiseID
                            && f.ElectronicDeviceID == command.ElectronicDeviceID);
                        SetConfiguration(cfg);
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns null for no configuration, no device, a never-synced device or any exception, so
        /// null alone does not tell these cases apart.
        /// </summary>
        public async Task<DateTime?> GetLastRegisterSyncTime(GetLastRegisterSyncTimeQuery request, CancellationToken cancellationToken = default)
        {
            try
            {
                // The configuration is read here only to check that it exists; GetDevice reads it
                // again for the lookup.
                if (GetConfiguration() != null)
                {
                    var dev = await GetDevice(new GetDeviceQuery
                    {
                        BusinessPremiseID = request.BusinessPremiseID,
                        CompanyID = request.CompanyID,
                        ElectronicDeviceID = request.ElectronicDeviceID
                    }, cancellationToken);
                    // DateTime.MinValue stands for never synced and is turned into null so callers
                    // do not treat it as a real time.
                    if (dev == null || dev.LastRegisterSyncTime == DateTime.MinValue)
                    {
                        return null;
                    }
                    // For example, a stored time of DateTime.MinValue gives null, while any other
                    // stored value is returned as it is.
                    return dev.LastRegisterSyncTime;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the stored day count as it is, including zero or a negative value saved by
        /// SetLogArchiveAfterDays.
        /// </summary>
        public async Task<int> GetLogArchiveAfterDays(GetLogArchiveAfterDaysQuery request, CancellationToken cancellationToken = default)
        {
            var cfg = GetConfiguration();
            if (cfg == null)
            {
                // Without a stored configuration, logs are archived after 30 days by default.
                return 30;
            }
            return await Task.FromResult(cfg.ArchiveLogAfterDays);
        }

        /// <summary>
        /// Returns false when no configuration exists or any exception occurs, and true after the
        /// save; the default of 30 days is never written here.
        /// </summary>
        public Task<bool> SetLogArchiveAfterDays(SetLogArchiveInDaysCommand request, CancellationToken cancellationToken = default)
        {
            try
            {
                var cfg = GetConfiguration();
                if (cfg != null)
                {
                    // The day count is stored as given, with no range check; zero or a negative
                    // value is saved as it is.
                    cfg.ArchiveLogAfterDays = request.LogArchiveInDays;
                    SetConfiguration(cfg);
                    return Task.FromResult(true);
                }
                return Task.FromResult(false);
            }
            catch (Exception)
            {
                return Task.FromResult(false);
            }
        }
    }
}
