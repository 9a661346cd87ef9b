using miteRen.Presentation.Client.Services;
using miteRen.Logger.Services;
using miteRen.Common.Interfaces;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Services.Actions;
using miteRen.Common.UI.Services.CultureSelector;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Interfaces;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Device.Common.Services;
using miteRen.Device.Windows;
using miteRen.gRPC.Client;
using miteRen.Infrastructure.Client.Extensions;
using miteRen.Infrastructure.Client.Services;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Logger;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Extensions;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Platforms.Windows.Services;
using miteRen.Presentation.Client.Services.Actions;
using miteRen.Presentation.Client.Services.CustomerDisplay;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Services.Page;
using System.Diagnostics;
using System.Reflection;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using DevExpress.Drawing;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Windowing;
using Microsoft.Maui.LifecycleEvents;
using Microsoft.UI.Xaml;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Infrastructure.Client.Services.LegalPerson;
using miteRen.Infrastructure.Client.Services.Invoice;
using miteRen.Infrastructure.Client.Services.DeliveryNote;
using miteRen.Common.Localization.Services;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Localization.Shared.Services;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Core.Application.Client.Features.SerialNumber.Services;
using miteRen.Core.Application.Client.Features.Batch.Services;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Features.Time.Services;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.TileSchemas;
using miteRen.Core.Application.Client.Features.GiftCard.Services;
using miteRen.Infrastructure.Client.Services.Item;
using Toolbelt.Blazor.Extensions.DependencyInjection;
using ZXing.Net.Maui.Controls;


namespace miteRen.Presentation.Client;

public static class MauiProgram
{
	private static MauiApp App = null;
	// Constants definition
	public const int SW_RESTORE = 9; // Restores the window if minimized

	[DllImport("user32.dll")] // DLL for interacting with the Windows API
	public static extern bool ShowWindowAsync(HandleRef hWnd, int nCmdShow);

	[DllImport("User32.dll")] // DLL for interacting with the Windows API
	private static extern bool SetForegroundWindow(IntPtr handle);

	public static MauiApp CreateMauiApp()
	{
#if DEBUG
		int index = 9222;
		Environment.SetEnvironmentVariable("WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS", "--remote-debugging-port=" + index);
#endif

		Process[]? allProcessess = Process.GetProcessesByName("MiteRen.Presentation.Client");
		if (allProcessess != null)
		{
			if (allProcessess.Length > 1) // if full version is running
			{
				IntPtr? handle = allProcessess.First().MainWindowHandle;
				ShowWindowAsync(new HandleRef(null, handle.Value), SW_RESTORE);
				SetForegroundWindow(handle.Value);
				Environment.Exit(0);
			}
		}

		var builder = MauiApp.CreateBuilder();
		builder.UseMauiApp<App>()
			.UseBarcodeReader()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
			});

		builder.Services.AddMauiBlazorWebView();
		#region Setup the services (AutoMapper, ZenmerexLocalization, zenmerexLogging, CleanupService, MediatR, Architecture and WinUI Tracker)
		builder.Services.AddAutoMapperConfigurations();
		// Define Assembly Types 
		Assembly presentationClientAssembly = typeof(Core.Application.Client.AssemblyRefType).GetTypeInfo().Assembly;
		Assembly presentationCommonAssembly = typeof(Common.AssemblyRefType).GetTypeInfo().Assembly;
		builder.Services.AddZenmerexMediatR(presentationClientAssembly, presentationCommonAssembly);
		// Page, DeviceInfo, DeviceDisplay registration
		builder.Services.AddSingleton<IPageService, WindowsPageService>();
		builder.Services.AddSingleton<IAppDataDirectoryProvider, WindowsAppDataDirectoryProvider>();

		builder.Services.AddSingleton<IAppService, Device.Common.Services.UnsupportedAppService>();

		// Register localization 
		builder.Services.AddZenmerexLocalization(); // calls base registration + client registration

		// Add services of Memory storage and LocalizationLanguageStorageService
		builder.Services.AddDistributedMemoryCache();

		// Register localizers as services
		builder.Services.AddSingleton<GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer>();
		builder.Services.AddSingleton<GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer>();
		builder.Services.AddSingleton<EnumLocalizer>();

		// Register CleanupService
		builder.Services.AddSingleton<ICleanupService, CleanupService>();

		// Add backup service
		builder.Services.AddSingleton<BackupService>();

		// Add Layout service
		builder.Services.AddSingleton<LayoutService>();
		builder.Services.AddSingleton<IToastService, ToastService>();

		// Add customer display services
		builder.Services.AddSingleton<CustomerDisplayStateService>();
		builder.Services.AddSingleton<CustomerDisplayReceiptService>();
		builder.Services.AddSingleton<CustomerDisplayMonitorService>();
		builder.Services.AddSingleton<CustomerDisplaySynchronizationService>();
		builder.Services.AddSingleton<CustomerDisplayWindowManager>();
		builder.Services.AddSingleton<CustomerDisplayCoordinator>();
		builder.Services.AddSingleton<Core.Application.Client.Services.ICustomerDisplaySynchronizationTrigger>(provider =>
			provider.GetRequiredService<CustomerDisplayCoordinator>());

		// Register CustomerDisplayPage for dependency injection
		builder.Services.AddTransient<CustomerDisplayPage>();
		
		// Add HttpClient for customer display services
		builder.Services.AddHttpClient("CustomerDisplay", client =>
		{
			// Set timeout for requests
			client.Timeout = TimeSpan.FromMinutes(10);
		});

		// Register RegisterViewModel as a singleton to ensure consistent state across the app
		builder.Services.AddSingleton<RegisterViewModel>();

		builder.Services.AddZenmerexLogging();

		builder.ConfigureLifecycleEvents(events =>
		{
			#if WINDOWS
			events.AddWindows(wndLifeCycleBuilder =>
			{
				wndLifeCycleBuilder.OnWindowCreated(async window =>
				{
					window.ExtendsContentIntoTitleBar = false;
					AppWindow currentNativeAppWindow = AppWindow.GetFromWindowId(Microsoft.UI.Win32Interop.GetWindowIdFromWindow(WinRT.Interop.WindowNative.GetWindowHandle(window)));
					var localizer = IPlatformApplication.Current!.Services.GetRequiredService<GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer>();
					if (!string.Equals(currentNativeAppWindow.Title, localizer.GetCustomerDisplayWindowTitle(), System.StringComparison.Ordinal))
					{
						currentNativeAppWindow.Changed += WindowChangedEvent;
						// call method to get and process the position, size & state settings of the window
						await SetupWindow(currentNativeAppWindow);
					}

					window.DispatcherQueue.TryEnqueue(() =>
					{
						// Disable OLE drag and drop acceptance for WebView2 to prevent native crash
						// when files are dragged over the Blazor WebView area
						// See: https://github.com/MicrosoftEdge/WebView2Feedback/issues/392
						if (window.Content is FrameworkElement rootElement)
						{
							DisableAllowDropForWebView2(rootElement);
						}
					});
				});
			});
			#endif
		});

		builder.Services.AddScoped<IFileManagerService, FileManagerService>();
		builder.Services.AddScoped<Core.Application.Client.Services.IUpdaterService, miteRen.Infrastructure.Client.Services.UpdaterService>();
		builder.Services.AddScoped<Common.Interfaces.IVersionService, VersionService>();
		builder.Services.AddScoped<ISupportService, SupportService>();
		builder.Services.AddScoped<IPosDisplayService, PosDisplayService>();
		builder.Services.AddScoped<IAuthClientService, AuthClientService>();
		builder.Services.AddScoped<IBusinessDirectoryClientService, BusinessDirectoryClientService>();
		builder.Services.AddScoped<IItemClientService, ItemClientService>();
		builder.Services.AddScoped<IEANService, EANCodeService>();
		builder.Services.AddScoped<ICodeTableService, CodeTableService>();
		builder.Services.AddScoped<IPosAppContext, Infrastructure.Client.Services.PosAppContext>();
		builder.Services.AddScoped<ITileSchemaService, TileSchemaService>();
		builder.Services.AddTransient<IRemoteTileSchemaService, RemoteTileSchemaService>();
		builder.Services.AddScoped<IParameterService, ParameterService>();
		builder.Services.AddScoped<ICashierService, CashierService>();
		builder.Services.AddScoped<ICultureManager, CultureManager>();
		builder.Services.AddScoped<ICultureRepository, CultureRepository>();
		builder.Services.AddScoped<Core.Application.Client.Services.ICultureConfiguration, CultureConfigurationService>();
		builder.Services.AddScoped<ILegalPersonService, LegalPersonService>();
		builder.Services.AddScoped<ILegalPersonRemoteService, LegalPersonRemoteService>();
		builder.Services.AddScoped<IInvoiceRemoteService, InvoiceRemoteService>();
		builder.Services.AddScoped<IRegisterRemoteService, RegisterRemoteService>();
		builder.Services.AddScoped<IDeliveryNoteRemoteService, DeliveryNoteRemoteService>();
		builder.Services.AddScoped<IItemService, ItemService>();
		builder.Services.AddScoped<ISerialNumberService, SerialNumberService>();
		builder.Services.AddScoped<IRemoteSerialNumberService, RemoteSerialNumberService>();
        builder.Services.AddScoped<IBatchNumberService, BatchNumberService>();
        builder.Services.AddScoped<IRemoteBatchNumberService, RemoteBatchNumberService>();
		builder.Services.AddScoped<IInventoryClientService, InventoryClientService>();
		builder.Services.AddScoped<IItemClientService, ItemClientService>();
		builder.Services.AddSingleton<IPricelistService, PricelistService>();
		builder.Services.AddScoped<IPosParameterService, PosParameterService>();
		builder.Services.AddScoped<IVatItemService, VatItemService>();
		builder.Services.AddScoped<IItemGroupService, ItemGroupService>();
		builder.Services.AddScoped<ICountryService, CountryService>();
		builder.Services.AddScoped<IPostalNumberService, PostalNumberService>();
		builder.Services.AddScoped<IPresetViewService, PresetViewService>();
		builder.Services.AddTransient<IPaymentMethodService, PaymentMethodService>();
		builder.Services.AddTransient<IPosDialogService, PosDialogService>();
		builder.Services.AddTransient<IViewSettingsService, ViewSettingsService>();
		builder.Services.AddTransient<IRemoteParameterService, RemoteParameterService>();
		builder.Services.AddScoped<Core.Application.Client.Features.RPC.CustomerDisplay.ICustomerDisplayRemoteService, CustomerDisplayRemoteService>();
		builder.Services.AddScoped<IInvoiceService, InvoiceService>();
		builder.Services.AddScoped<IDeliveryNoteService, DeliveryNoteService>();
		builder.Services.AddScoped<IInventoryService, InventoryService>();
		builder.Services.AddScoped<IVATRateProvider, VATRateProvider>();
		builder.Services.AddScoped<IZOIGenerator, miteRen.Infrastructure.Client.Services.ZOIGenerator>();
		builder.Services.AddScoped<ICompanyInfoProvider, CompanyInfoProvider>();
		builder.Services.AddScoped<IFURSNumberStatusProvider, FURSNumberStatusProvider>();
		builder.Services.AddScoped<IWarehouseRemoteService, WarehouseRemoteService>();
		builder.Services.AddScoped<IWarehouseService, WarehouseService>();
		builder.Services.AddScoped<IShopService, ShopService>();
		builder.Services.AddScoped<Core.Application.Client.Services.IAccountingBookGroupService, miteRen.Infrastructure.Client.Services.AccountingBookGroupService>();
		builder.Services.AddScoped<Core.Application.Client.Services.ICostCenterService, miteRen.Infrastructure.Client.Services.CostCenterService>();
		builder.Services.AddScoped<Core.Application.Client.Services.ICostUnitService, miteRen.Infrastructure.Client.Services.CostUnitService>();
		builder.Services.AddScoped<IClerkService, ClerkService>();
		builder.Services.AddScoped<IAnalyticService, AnalyticService>();
		builder.Services.AddScoped<IRegisterService, RegisterService>();
		builder.Services.AddScoped<IVoucherService, VoucherService>();
		builder.Services.AddScoped<IGiftCardService, GiftCardService>();
		builder.Services.AddScoped<ILoyalityCardService, LoyalityCardService>();
		builder.Services.AddScoped<ITextService, TextService>();
		builder.Services.AddScoped<IOrderBookService, OrderBookService>();

		builder.Services.AddPosDeviceConfiguration();// Configurarion
		builder.Services.AddZenmerexLicensing(); // Licensing

		#region Certification and Fiscalization Registrations
		builder.Services.AddFiscalization();
		builder.Services.AddScoped<IJWTService, JWTService>();
		builder.Services.AddScoped<ICertificateAliasProvider, CertificateAliasProvider>();
		builder.Services.AddScoped<ICertificateProvider, CertificateProvider>();
		builder.Services.AddSingleton<ICertificateCacheService, CertificateCacheService>();
		#endregion

		#region Email Services Registration
		// Register Email Service and Composer
		builder.Services.AddScoped<IEmailSettingsLoader, EmailSettingsLoader>();
		builder.Services.AddScoped<IEmailService, Core.Application.Client.Services.Email.EmailService>();
		// Register Microsoft Graph API Service with email adress sender
		builder.Services.AddMicrosoftGraphAPI();
		#endregion

		builder.Services.AddSingleton<INetworkConnectionState, NetworkConnectionState>();
		builder.Services.AddScoped<ITimeService, TimeService>();
		builder.Services.AddScoped<IRemoteTimeService, RemoteTimeService>();
		builder.Services.AddSingleton<ICommonParametersLoader, miteRen.Infrastructure.Client.Services.CommonParametersLoader>();
		builder.Services.AddSingleton<ICodeTableSearchService, CodeTableSearchService>();
		builder.Services.AddSingleton<ICodeTableCacheService, CodeTableCacheService>();

		// Remote Access Service
		builder.Services.AddScoped<IRemoteAccessClientService, RemoteAccessClientServiceWindows>();

		// Register HotKeys2 service
		builder.Services.AddHotKeys2();

		builder.Services.AddScoped<miteRen.Common.Services.Actions.CommonActionRepository>();
		builder.Services.AddSingleton<PosActionRepository>();

		builder.Services.AddScoped<RegisterActionContainer>();
		builder.Services.AddScoped<GlobalActionContainer>();
		builder.Services.AddTransient<DialogActionContainer>();
		builder.Services.AddTransient<MessageActionContainer>();

		builder.Services.AddSingleton<IActionContainerProvider, ActionContainerProvider>();

		builder.Services.AddSingleton<IHotKeyContext>(provider =>
		{

			var posConfiguration = provider.GetRequiredService<Core.Application.Client.Services.IPosDeviceConfigurationService>().GetConfiguration(new GetConfigurationsQuery()).GetAwaiter().GetResult();

			if (posConfiguration != null)
			{
				return new HotKeyContext(hotKeyThrottle: posConfiguration.HotKeyThrottle, value =>
				{
					provider.GetRequiredService<ILogger>().AddToLog("HotKeyContext", value, Common.Enumerations.LogType.Debug);
				});
			}
			else
			{
				return new HotKeyContext(hotKeyThrottle: 300, value =>
				{
					provider.GetRequiredService<ILogger>().AddToLog("HotKeyContext", value, Common.Enumerations.LogType.Debug);
				});
			}
		});

		builder.Services.AddScoped<ISignatureService, SignatureServiceWindows>();

		builder.Services.AddSingleton<GrpcChannelProvider>();
		builder.Services.AddSingleton<IPosAppContextManager, PosAppContextManager>();
		builder.Services.AddSingleton<IPosAppContext, Infrastructure.Client.Services.PosAppContext>();
		builder.Services.AddSingleton<IRegisterLoginService, RegisterLoginService>();
		builder.Services.AddSingleton<RegisterMenuService>();

		// Register services for PosInputViewModel - replacement for PosInvoiceService and PosDeliveryNoteService
		builder.Services.AddSingleton<IDocumentCalculationService<InvoiceItemDto>, InvoiceCalculationService>();
		builder.Services.AddSingleton<InvoiceRecalculationService>();
		builder.Services.AddSingleton<IDocumentCalculationService<DeliveryNoteItemDto>, DeliveryNoteCalculationService>();
		builder.Services.AddSingleton<IPosInputModeService, PosInputModeService>();

		// Register layout service for PosingInvoice persistence
		builder.Services.AddSingleton<RegisterLayoutService>();

		// Register email service for PosingInvoice email functionality
		builder.Services.AddSingleton<Services.EmailService>();

		// Register ImportBackendDataService for desktop client
		builder.Services.AddSingleton<IImportBackendDataService, miteRen.Infrastructure.Client.Services.ImportBackendDataService>();
		// Register import progress orchestrator shared by main window and POS menu
		builder.Services.AddSingleton<ImportBackendDataOrchestrator>();

		// Register certificate selection service for Windows
		builder.Services.AddTransient<miteRen.Device.Common.Interfaces.ICertificateSelectionService, miteRen.Presentation.Client.Platforms.Windows.Services.WindowsCertificateSelectionService>();

		// Register update service for Windows
		builder.Services.AddScoped<miteRen.Presentation.Client.Services.IClientUpdateService, WindowsClientUpdateService>();

		// Register certificate validator service
		builder.Services.AddTransient<Core.Application.Client.Services.ICertificateValidator, miteRen.Infrastructure.Client.Services.CertificateValidator>();

		// Register app persistence with desktop-specific ProgramData path provider
		builder.Services.AddAppPersistence<PosAppDataStoragePathProvider>();
		builder.Services.AddSingleton<ICodeTableFileGeneration, CodeTableFileGeneration>();

        // Register support database access
        builder.Services.AddSingleton<SupportDatabaseAccess>();

		// Register POS path provider for Windows platform - writes to ProgramData directory
		builder.Services.AddScoped<IPosPathProvider, PosPathProvider>();

		// hardware services
		builder.Services.AddPosHardware();

		// Register scope ID services for better scope tracking
		builder.Services.AddSingleton<ISingletonScopedId, SingletonServiceScope>();
		builder.Services.AddTransient<ITransientScopedId, TransientServiceScope>();
		builder.Services.AddScoped<IScopedScopedId, ScopedServiceScope>();

		// Add DialogService to the service container
		builder.Services.AddScoped<ISDialogService, SDialogService>();

		// Register FlexibleDialogService as a singleton to ensure consistent dialog instance across all views
		builder.Services.AddSingleton<FlexibleDialogService>();

		// Register modal proxy service used to safely drive RadWindow from modal pages
		builder.Services.AddScoped<IDialogProxyService, DialogProxyService>();

		builder.Services.AddScoped<CultureSelectorDialogService>();

		#endregion

		Assembly? assembly = Assembly.GetAssembly(typeof(ISDialogService));
		string fontName = @"miteRen.Common.UI.wwwroot.fonts.Roboto-Mono.ttf";
		if (assembly != null)
		{
			var stream = assembly.GetManifestResourceStream(fontName);
			if (stream != null)
			{
				using (var reader = new StreamReader(stream))
				{
					DXFontRepository.Instance.AddFont(stream);
				}
			}
		}
		App = builder.Build();

		InitializeApp(App);

		return App;
	}

	private static async void WindowChangedEvent(AppWindow sender, AppWindowChangedEventArgs args)
	{
		// Delay to ensure presenter is updated. Can be any value and it is 10 mS according to testing.
		await Task.Delay(10);
		// update database only on postion and/or size change. OSNotSupportedException occurs if trying to get Size when not supported.
		if (args.DidPositionChange || args.DidSizeChange || args.DidPresenterChange)
		{
			if (App != null)
			{
				IPageService? pageService = (IPageService?)App.Services.GetService(typeof(IPageService));
				if (pageService != null)
				{
					if (sender.Presenter.GetType() == typeof(FullScreenPresenter))
						await pageService.UpdateKioskConfig(sender.Presenter);
					else if (sender.Presenter.GetType() == typeof(OverlappedPresenter))
					{
						OverlappedPresenter otherPresenter = (OverlappedPresenter)sender.Presenter;
						if (otherPresenter.State == OverlappedPresenterState.Minimized)
							await pageService.UpdateMinimizedConfig(presenter: sender.Presenter, windowPosition: sender.Position);
						else if (otherPresenter.State == OverlappedPresenterState.Maximized)
							await pageService.UpdateMaximizedConfig(presenter: sender.Presenter, windowPosition: sender.Position, windowSize: sender.Size);
						else
							await pageService.UpdateOtherConfig(presenter: sender.Presenter, windowPosition: sender.Position, windowSize: sender.Size);
					}
				}
			}
		}
	}
	private static void InitializeApp(MauiApp app)
	{
		using IServiceScope scope = app.Services.CreateScope();

		MigratePreferencesToProgramData(app.Services, "config.json");

		// Initialize ClientId if not already done (handles first setup of desktop app)
		var clientIdResult = scope.ServiceProvider.GetRequiredService<IMediator>()
			.Send(new InitializeClientIdCommand()).GetAwaiter().GetResult();
		if (!clientIdResult.Succeeded)
			throw new Exception("Can't execute InitializeClientIdCommand");

		// Ova metoda služi za update / inicijalizaciju baze 
		var logContext = scope.ServiceProvider.GetRequiredService<LogDbContext>();
		// Migriraj bazu na nove verzije
		logContext.Database.Migrate();
		if (logContext.Database.EnsureCreated())
		{
			using var command = logContext.Database.GetDbConnection().CreateCommand();
			logContext.Database.OpenConnection();
			command.CommandText = "PRAGMA journal_mode=WAL;";
			command.ExecuteNonQuery();
			logContext.Database.CloseConnection();
        }

        scope.ServiceProvider.GetRequiredService<ILogger>().SubscribeHandlers();
		scope.ServiceProvider.GetRequiredService<LogArchiveService>().StartAsync(CancellationToken.None);
	}

	private static async Task SetupWindow(AppWindow window)
	{
		if (App != null)
		{
			IPageService? pageService = (IPageService?)App.Services.GetService(typeof(IPageService));
			if (pageService != null)
			{
				pageService.AppWindow = window;
				await pageService.SetupWindow();
			}
		}
	}

	/// <summary>
	/// Recursively finds all WebView2 controls in the visual tree and disables
	/// AllowDrop to prevent the "Class not registered" native crash when files
	/// are dragged over Blazor WebView content.
	/// See: https://github.com/MicrosoftEdge/WebView2Feedback/issues/392
	/// </summary>
	private static void DisableAllowDropForWebView2(FrameworkElement element)
	{
		if (element == null) return;

		if (element is Microsoft.UI.Xaml.Controls.WebView2 webView)
		{
			webView.AllowDrop = false;
		}

		int childCount = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(element);
		for (int i = 0; i < childCount; i++)
		{
			var child = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChild(element, i) as FrameworkElement;
			DisableAllowDropForWebView2(child!);
		}
	}


	private static void MigratePreferencesToProgramData(IServiceProvider services, string? legacyConfigPath = null)
	{
		using var scope = services.CreateScope();
		var configurationService = scope.ServiceProvider.GetRequiredService<Device.Common.Interfaces.IPosDeviceConfigurationService>();

		if (configurationService.HasConfiguration() && configurationService.HasClientId())
			return;

		// Config migration
		if (!configurationService.HasConfiguration())
		{
			string? json = null;

			// 1. Preferences (signed/normal)
			json = Preferences.Default.Get("PosDeviceConfiguration", "");

			// 2. legacy file (unsigned / Preferences issue)
			if (string.IsNullOrWhiteSpace(json) && !string.IsNullOrEmpty(legacyConfigPath))
			{
				try
				{
					if (File.Exists(legacyConfigPath))
						json = File.ReadAllText(legacyConfigPath);
				}
				catch { }
			}

			if (!string.IsNullOrWhiteSpace(json))
			{
				try
				{
					var config = JsonSerializer.Deserialize<Common.Models.PosDeviceConfiguration.PosDeviceConfiguration>(json);
					if (config != null)
						configurationService.SetConfiguration(config);
				}
				catch { }
			}
		}

		// ClientId migration
		if (!configurationService.HasClientId())
		{
			var clientId = Preferences.Default.Get("DeviceClientId", "");
			if (!string.IsNullOrWhiteSpace(clientId))
				configurationService.SetClientId(clientId);
		}
	}
}
