/*
 * Registers the client's mappings, localization, MediatR pipeline, POS hardware, payment
 * terminals, fiscalization, licensing and logging in the dependency-injection container through
 * extension methods on IServiceCollection, each returning the same collection so calls can be
 * chained. AddPosHardware also calls AddPOSTerminals, and several factories resolve services added
 * by other methods here, so all of them must be called before the provider is built. Their call
 * order does not matter, since a factory runs only when its service is first resolved. Two methods
 * also set static state: the culture list in AddZenmerexLocalization and the Graph flag on
 * EmailService in AddMicrosoftGraphAPI.
 */
using System.Globalization;
using System.Reflection;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Interfaces.Logger;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Localization.Shared.Services;
using miteRen.Common.UI.Services.Localization;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Device.Common;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Services;
using miteRen.Device.Windows;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services;
using miteRen.Infrastructure.Client.Services.PosTerminal;
using miteRen.Logger;
using miteRen.Logger.Interfaces;
using miteRen.Logger.Services;
using miteRen.Presentation.Client.Platforms.Windows.Services;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Email;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using MimeKit.IO.Filters;
using miteRen.Logger.Configurations;
using static GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer;
using miteRen.Common.Models.PosDeviceConfiguration;

namespace miteRen.Presentation.Client.Extensions;

public static class ServiceExtensions
{
	/// <summary>
	/// Profiles are found by assembly name, so a mapping profile in any assembly not named here is
	/// not picked up.
	/// </summary>
	public static IServiceCollection AddAutoMapperConfigurations(this IServiceCollection services)
	{
		services.AddAutoMapper(cfg =>
		{
			cfg.AddMaps("miteRen.Presentation.Client");
			cfg.AddMaps("miteRen.gRPC");
			cfg.AddMaps("miteRen.Infrastructure.Client");
		});
		return services;
	}
	/// <summary>
	/// TryAdd leaves any factory or localizer already registered for these interfaces in place, so
	/// an earlier registration wins. The open generic maps each IZenmerexStringLocalizer&lt;T&gt;
	/// to JsonStringLocalizer&lt;T&gt;, with a new instance per resolution.
	/// </summary>
	public static IServiceCollection AddZenmerexLocalization(this IServiceCollection services)
	{
		ArgumentNullException.ThrowIfNull(services);

		services.AddOptions();

		services.TryAddSingleton<IZenmerexStringLocalizerFactory, JsonStringLocalizerFactory>();
		services.TryAddTransient(typeof(IZenmerexStringLocalizer<>), typeof(JsonStringLocalizer<>));

		services.AddTelerikLocalization();

		// The languages on offer are those the code maps to a culture id. They are set with the
		// registration, since texts are looked up before the first page opens (window titles).
		CultureRepository.Languages = Enum.GetValues<Language>().Select(l => CultureInfo.GetCultureInfo(miteRen.Common.Extensions.CountryExtensions.GetCultureId(l))).ToList();

		return services;
	}


	/// <summary>
	/// Registers handlers from the given assemblies plus two open pre-processors, the
	/// internet-access check added ahead of the RPC authorization step. Both are transient, so each
	/// request gets fresh instances.
	/// </summary>
	public static IServiceCollection AddZenmerexMediatR(this IServiceCollection services, params Assembly[] assemblies)
	{
		ArgumentNullException.ThrowIfNull(services);

		services.AddMediatR(cfg =>
		{
			cfg.RegisterServicesFromAssemblies(assemblies);

			cfg.AddOpenRequestPreProcessor(typeof(CheckInternetAccessPreProcessor<>), ServiceLifetime.Transient);
			cfg.AddOpenRequestPreProcessor(typeof(RPCRequestAuthorizationPreProcessor<>), ServiceLifetime.Transient);
		});

		return services;
	}


	public static IServiceCollection AddPosHardware(this IServiceCollection services)
	{
		services.AddScoped<ICommandEmitterProvider, CommandEmitterProvider>();
		services.AddSingleton<IPosHardwareCacheService, PosHardwareCacheService>();
		services.AddSingleton<IPosHardwareConfigurationService, PosHardwareConfigurationService>();
		services.AddSingleton<miteRen.Presentation.Client.Services.CustomerDisplay.BasicPosDisplayStateService>();
		// Built by hand so the display service gets the concrete BasicPosDisplayStateService
		// singleton registered above. IEscPosDisplay is registered further down, which works
		// because this factory runs only when IPosDisplayService is first resolved. As a singleton
		// it keeps one display and one state instance for the app's lifetime.
		services.AddSingleton<IPosDisplayService>(provider =>
			new PosDisplayService(
				provider.GetRequiredService<IEscPosDisplay>(),
				provider.GetRequiredService<IMediator>(),
				provider.GetRequiredService<IZenmerexStringLocalizerFactory>(),
				provider.GetRequiredService<miteRen.Common.Interfaces.ICommonParametersLoader>(),
				provider.GetRequiredService<miteRen.Presentation.Client.Services.CustomerDisplay.BasicPosDisplayStateService>()));
		services.AddSingleton<IPosTerminal, NetworkPosTerminal>();
		// Services for PC/Windows
		services.AddSingleton<IPlatformInfo, PlatformInfoWindows>();
		services.AddScoped<IRawPrinter, RawPrint>();
		services.AddScoped<ISerialPortProvider, SerialPortProviderWindows>();
		services.AddScoped<ISerialPortReader, SerialPortReaderWindows>();
		services.AddScoped<IEscPosPrinterProvider, EscPosPrinterProviderWindows>();
		// Two IEscPosPrinter registrations: a single resolution returns the last one,
		// WindowsEscPosPrinter, while resolving IEnumerable<IEscPosPrinter> yields both in this
		// order.
		services.AddScoped<IEscPosPrinter, NetworkEscPosPrinterWindows>();
		services.AddScoped<IEscPosPrinter, WindowsEscPosPrinter>();
		services.AddScoped<IBluetoothPermissionsService, WindowsBluetoothPermissionsService>();
		services.AddScoped<ICameraPermissionsService, WindowsCameraPermissionsService>();
		services.AddScoped<IPosHardwareProvider, WindowsPosHardwareProvider>();
		services.AddSingleton<IEscPosDisplay, SerialEscPosDisplayWindows>();
		services.AddSingleton<IPosReportProvider, PosReportProvider>();
		services.AddScoped<IPosPrintService, PosPrintService>();
		services.AddScoped<IPosPrintCopyProxy, PosPrintCopyProxy>();
		services.AddPOSTerminals();
		return services;
	}

	public static IServiceCollection AddPOSTerminals(this IServiceCollection services)
	{
		services.AddSingleton<IPosTerminalService, PosTerminalService>();
		// The factory runs once, at first resolution, and blocks that thread until the
		// configuration query finishes. The response delay is read at that point and stays fixed
		// for the singleton's lifetime.
		services.AddSingleton<IBankartPosTerminalService>(provider =>
		{
			var configService = provider.GetRequiredService<miteRen.Core.Application.Client.Services.IPosDeviceConfigurationService>();
			var posDbContextFactory = provider.GetRequiredService<IPosDbContextFactory>();
			var device = provider.GetRequiredService<IPosTerminal>();
			var hardareCacheService = provider.GetRequiredService<IPosHardwareCacheService>();
			var localizer = provider.GetRequiredService<ClientLocalizer>();
			var logger = provider.GetRequiredService<ILogger>();
			var mediator = provider.GetRequiredService<IMediator>();
			var config = configService.GetConfiguration(new GetConfigurationsQuery()).GetAwaiter().GetResult();
			// With no stored configuration, the response delay passed is 0.
			if (config != null)
				return new BankartPosTerminalService(device, localizer, logger, mediator, config.PosTerminalResponseDelay, hardareCacheService);
			return new BankartPosTerminalService(device, localizer, logger, mediator, 0, hardareCacheService);
		});
		services.AddSingleton<ISIXPaymentsPosTerminalService, SIXPaymentsPosTerminalService>();
		services.AddHttpClient();
		services.AddSingleton<LannezoPosTerminalService>();
		// Both interfaces resolve to the same LannezoPosTerminalService instance, so state is
		// shared between them.
		services.AddSingleton<ILannezoPosTerminalService>(provider =>
		{
			return provider.GetRequiredService<LannezoPosTerminalService>();
		});
		services.AddSingleton<IAppPosTerminalProvider>(provider =>
		{
			return provider.GetRequiredService<LannezoPosTerminalService>();
		});
		services.AddSingleton<IMonriPosTerminalService, MonriPosTerminalService>();
		return services;
	}
	/// <summary>
	/// Adds the Graph services only when no IVMSID is registered yet, so a second call adds no
	/// duplicates. The static flag is set on every call, whether or not anything was added.
	/// </summary>
	public static IServiceCollection AddMicrosoftGraphAPI(this IServiceCollection services)
	{
		var vmsidServiceRegistered = services.Where(s => s.ServiceType == typeof(IVMSID)).FirstOrDefault();
		if (vmsidServiceRegistered == null)
		{
			services.AddScoped<IVMSID, VMSID>();
			services.AddScoped<VMSIDMediator>();
			// Resolved through this registration, each scope gets its own cache, so entries do not
			// outlive the scope.
			services.AddScoped<IMemoryCache, MemoryCache>();
		}
		Core.Application.Client.Services.Email.EmailService.GraphAPIRegistered = true;
		return services;
	}

	public static IServiceCollection AddFiscalization(this IServiceCollection services)
	{
		services.AddScoped<IFURSService, WindowsFURSService>();
		services.AddScoped<miteRen.Core.Application.Client.Features.FURS.Services.IFURSLogService, FURSLogService>();
		services.AddScoped<ISloveneFiscalizationService, SloveneFiscalizationService>();
		services.AddScoped<ICroatianFiscalizationService, CroatianFiscalizationService>();
		services.AddScoped<IFiscalizationService, FiscalizationService>();
		return services;
	}

	/// <summary>
	/// Two interfaces share the name IPosDeviceConfigurationService in different namespaces. The
	/// application-level one is the service the Bankart factory resolves.
	/// </summary>
	public static IServiceCollection AddPosDeviceConfiguration(this IServiceCollection services)
	{
		services.AddScoped<miteRen.Core.Application.Client.Services.IPosDeviceConfigurationService, PosDeviceConfigurationService>();
		services.AddScoped<miteRen.Device.Common.Interfaces.IPosDeviceConfigurationService, PosDeviceProgramDataConfigurationService>();
		return services;
	}

	public static IServiceCollection AddZenmerexLicensing(this IServiceCollection services)
	{
		services.AddSingleton<IDeviceFingerprintService, WindowsDeviceFingerprintService>();
		return services;
	}


	public static IServiceCollection AddZenmerexLogging(this IServiceCollection services)
	{
		ArgumentNullException.ThrowIfNull(services);

		services.AddSingleton<ILogSettingsProvider, LogSettingsProvider>();
		services.AddSingleton<ILogPathProvider, WindowsLogPathProvider>();
		services.AddSingleton<ILogRemoteEmitter, LogEmitter>();
		// LogEmitter is registered separately for ILogRemoteEmitter and ILogEmitter, so each
		// interface resolves to its own instance, unlike the shared Lannezo registration.
		services.AddSingleton<ILogEmitter, LogEmitter>();
		
		// The factory is a singleton so singletons such as LoggerService can depend on it. Each
		// context it creates opens the SQLite file named by the path provider.
		services.AddDbContextFactory<LogDbContext>(
			(provider, options) =>
			{
				var paths = provider.GetRequiredService<ILogPathProvider>();
				// ReadWriteCreate creates the database file if it is missing, Default Timeout sets
				// a 30-second command timeout, and shared cache with pooling lets contexts reuse
				// connections.
				options.UseSqlite($"Data Source={paths.GetDbFilePath()};Mode=ReadWriteCreate;Cache=Shared;Pooling=True;Default Timeout=30", sqlite =>
				{
					// Migrations are looked up in the assembly that defines LogDbContext.
					sqlite.MigrationsAssembly(typeof(LogDbContext).Assembly.FullName);

				});
			},
			ServiceLifetime.Singleton);
		services.AddSingleton<ILogger, LoggerService>();
		services.AddSingleton<LogArchiveService>();
		return services;
	}
}
