/*
 * Keeps an in-memory list of POS hardware, loaded once from the database, and serves it whole or
 * filtered by device type under one async lock. On first load, persisted rows are mapped to DTOs
 * and payment terminals disabled in the common parameters are dropped. Each app terminal provider
 * is then consulted, so an installed app terminal is saved and added when no payment terminal
 * exists. Later reads reuse the list but re-check app installation, and add, update and remove
 * edit it in place.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Device.Common.Enums;
using miteRen.Infrastructure.Client.Persistence.App;
namespace miteRen.Presentation.Client.Services;

public class PosHardwareCacheService(
	IPosHardwareProvider hardwareProvider,
	IMapper mapper,
	IPosDbContextFactory dbFactory,
	ICommonParametersLoader parametersLoader,
	IEnumerable<IAppPosTerminalProvider> appPosTerminalProviders) : IPosHardwareCacheService
{
	/// <summary>
	/// Admits one caller at a time. Every public method that reads or edits PosDevices holds it,
	/// and the private helpers never take it, because SemaphoreSlim is not reentrant.
	/// </summary>
	private readonly SemaphoreSlim _cacheLock = new(1, 1);

	public IPosHardwareProvider HardwareProvider { get; } = hardwareProvider;
	public IMapper Mapper { get; } = mapper;
	public IPosDbContextFactory DbFactory { get; } = dbFactory;
	public ICommonParametersLoader ParametersLoader { get; } = parametersLoader;
	/// <summary>
	/// Materialized once so each pass enumerates the same provider instances.
	/// </summary>
	private IReadOnlyList<IAppPosTerminalProvider> AppPosTerminalProviders { get; } = appPosTerminalProviders.ToList();
	/// <summary>
	/// Read only when a non-App payment terminal is being filtered, so loading throws
	/// InvalidOperationException only if such a row exists before the parameters are loaded.
	/// </summary>
	private CommonParamModel CommonParameters => ParametersLoader.CommonParameters ?? throw new InvalidOperationException("CommonParameters must be loaded before using PosHardwareCacheService.");

	public List<PosHardwareDto>? PosDevices { get; private set; }

	public async Task<List<PosHardwareDto>?> GetPosDevices()
	{
		await _cacheLock.WaitAsync();
		try
		{
			if (PosDevices == null)
			{
				return await LoadPosDevices();
			}

			// Runs on every cached read so that IsValid on app terminals follows whether their app
			// is currently installed.
			await EnsureAppPosTerminalsConfigured(PosDevices);

			return PosDevices;
		}
		finally
		{
			_cacheLock.Release();
		}
		
	}

	/// <summary>
	/// Each getter returns a new list holding the same DTO instances as the cache. Edits to items
	/// show through, but adding or removing from the result does not change the cache.
	/// </summary>
	public async Task<List<PosHardwareDto>?> GetPosPrinters() => (await GetPosDevices())!.Where(f => f.DeviceType == PosDeviceType.Printer).ToList();
	public async Task<List<PosHardwareDto>?> GetPosTerminals() => (await GetPosDevices())!.Where(f => f.DeviceType == PosDeviceType.POSTerminal).ToList();
	public async Task<List<PosHardwareDto>?> GetBarCodeReaders() => (await GetPosDevices())!.Where(f => f.DeviceType == PosDeviceType.BarcodeReader).ToList();
	public async Task<List<PosHardwareDto>?> GetPosDisplays() => (await GetPosDevices())!.Where(f => f.DeviceType == PosDeviceType.POSDisplay).ToList();

	private async Task<List<PosHardwareDto>?> LoadPosDevices()
	{
		await using var context = await DbFactory.CreateDbContextAsync();
		var hardware = await context.PosHardware
			.AsNoTracking()
			.ToListAsync();

		var devices = new List<PosHardwareDto>();

		// With an empty table, app terminals are added through this same context before the
		// persisted rows are mapped.
		if (hardware.Count == 0)
		{
			await EnsureAppPosTerminalsConfigured(devices, context);
		}

		var persistedDevices = Mapper.Map<List<PosHardwareDto>>(hardware).Where(d => !FilterUnsupportedPaymentProviders(d));
		devices.AddRange(persistedDevices ?? []);

		// This second pass sets IsValid on app terminals that came from the database. It may also
		// add one if no payment terminal survived the license filter.
		await EnsureAppPosTerminalsConfigured(devices);

		PosDevices = devices;

		return PosDevices;
	}

	private async Task EnsureAppPosTerminalsConfigured(List<PosHardwareDto> devices, PosDbContext? dbContext = null)
	{
		foreach (var terminalProvider in AppPosTerminalProviders)
		{
			try
			{
				var appTerminal = terminalProvider.CreateAppPosTerminal();
				var isInstalled = await terminalProvider.IsAppInstalled();
				// Matching ignores case on TypeId and considers only POSTerminal devices with the
				// App interface.
				var existingDevice = devices.FirstOrDefault(device => IsSameAppTerminal(device, appTerminal));

				if (existingDevice != null)
				{
					existingDevice.IsValid = isInstalled;
					continue;
				}

				// Example: with an empty list and two installed providers, the first adds its
				// terminal, then the second sees a payment terminal and skips. One pass therefore
				// adds at most one app terminal.
				var hasPaymentTerminalData = devices.Any(device => device.DeviceType == PosDeviceType.POSTerminal);
				if (!isInstalled || hasPaymentTerminalData)
				{
					continue;
				}

				if (dbContext != null)
				{
					await AddAppPosTerminal(dbContext, devices, appTerminal);
				}
				else
				{
					await using var context = await DbFactory.CreateDbContextAsync();
					await AddAppPosTerminal(context, devices, appTerminal);
				}
			}
			catch
			{
				// The app POS terminal configuration is optional and should not block the normal POS startup.
			}
		}
	}

	private async Task AddAppPosTerminal(PosDbContext dbContext, List<PosHardwareDto> devices, PosHardwareDto appTerminal)
	{
		// Reuses an existing row with the same TypeId instead of inserting a duplicate. A new row
		// is saved at once, and the cached DTO is mapped from the entity after saving.
		var existingTerminal = await dbContext.PosHardware
			.AsNoTracking()
			.FirstOrDefaultAsync(hardware =>
				hardware.DeviceType == (int)PosDeviceType.POSTerminal
				&& hardware.DeviceInterface == (int)PosDeviceInterface.App
				&& hardware.TypeId == appTerminal.TypeId);

		if (existingTerminal == null)
		{
			existingTerminal = Mapper.Map<Core.Domain.Client.Entities.PosHardware>(appTerminal);
			await dbContext.PosHardware.AddAsync(existingTerminal);
			await dbContext.SaveChangesAsync();
		}

		var mappedTerminal = Mapper.Map<PosHardwareDto>(existingTerminal);
		// Marked valid because this is reached only when the provider reported its app as
		// installed.
		mappedTerminal.IsValid = true;
		devices.Add(mappedTerminal);
	}

	private static bool IsSameAppTerminal(PosHardwareDto configured, PosHardwareDto detected) => 
		configured.DeviceType == PosDeviceType.POSTerminal
		&& configured.DeviceInterface == PosDeviceInterface.App
		&& string.Equals(configured.TypeId, detected.TypeId, StringComparison.OrdinalIgnoreCase);

	public async Task AddDeviceToCache(PosHardwareDto posHardware)
	{
		await _cacheLock.WaitAsync();
		try
		{
			PosDevices ??= [];

			PosDevices.Add(posHardware);
		}
		finally
		{
			_cacheLock.Release();
		}
	}

	public async Task UpdateDeviceInCache(PosHardwareDto posHardware)
	{
		await _cacheLock.WaitAsync();
		try
		{
			// LoadPosDevices is called directly because the lock is already held. An Id that is
			// not cached leaves the list unchanged.
			if (PosDevices == null) await LoadPosDevices();

			var device = PosDevices?.FirstOrDefault(d => d.Id == posHardware.Id);
			if (device == null)
			{
				return;
			}

			device.CopyPropertiesFrom(posHardware);
		}
		finally
		{
			_cacheLock.Release();
		}
	}

	public async Task RemoveDeviceFromCache(string id)
	{
		await _cacheLock.WaitAsync();
		try
		{
			// Does not load the cache. If nothing is loaded or the Id is absent, nothing happens,
			// and only the first match is removed.
			var device = PosDevices?.FirstOrDefault(d => d.Id == id);
			if (device != null)
				PosDevices?.Remove(device);
		}
		finally
		{
			_cacheLock.Release();
		}
	}

	/// <summary>
	/// Used to filter out the terminal providers with respect to the software license
	/// </summary>
	private bool FilterUnsupportedPaymentProviders(PosHardwareDto d)
	{
		// Returns true to drop the device. Only non-App payment terminals are checked, comparing
		// TypeId case-sensitively to enum names. Example: TypeId "Monri" is dropped when
		// MonriEnabled is false, while App terminals and other device types always pass.
		if (d.DeviceType == PosDeviceType.POSTerminal && d.DeviceInterface != PosDeviceInterface.App)
		{
			if (CommonParameters.BankartEnabled == false && d.TypeId == nameof(POSTerminal.Bankart) ||
				CommonParameters.SIXPaymentsEnabled == false && d.TypeId == nameof(POSTerminal.SIXPayments) ||
				CommonParameters.LannezoEnabled == false && d.TypeId == nameof(POSTerminal.Lannezo) ||
				CommonParameters.MonriEnabled == false && d.TypeId == nameof(POSTerminal.Monri))
			{
				return true;
			}

			return false;
		}

		return false;
	}
}
