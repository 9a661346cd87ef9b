/*
 * Runs the startup screen. It counts the locally stored device configurations and uses that count
 * to choose between starting registration, letting the user pick one of several registered
 * devices, or making the only device current and moving on to data import. Every query and command
 * goes through the injected mediator. The private helpers turn a null response or a failed Result
 * into an exception, so callers only ever see success data. StartupState is the shared state that
 * the UI callbacks change and that GetTitle turns into a localized heading. After the first
 * render, key presses from the hot-key library are forwarded into the app's hot-key subject, and
 * DisposeAsync detaches them again.
 */
using System;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Common.Enumerations.Shortcut;
using Shortcut = miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.PosAppContext.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Services;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components;
using Toolbelt.Blazor.HotKeys2;

namespace miteRen.Presentation.Client.Pages
{
    [Route("/")]
    [Route("/startup")]
    public partial class Startup : IAsyncDisposable
    {
        [Inject] private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; } = default!;
        [Inject] private MediatR.IMediator mediator { get; set; } = default!;
        [Inject] public IMediator Mediator { get; set; } = default!;
        [Inject] public IPosAppContext AppContext { get; set; } = default!;
        [Inject] private NavigationManager navigation { get; set; } = default!;
        [Inject] public LayoutService LayoutService { get; set; } = default!;
        [Inject] public IHotKeyContext HotKeyContext { get; set; } = default!;
        [Inject] public HotKeys HotKeys { get; set; } = default!;
        [CascadingParameter] public Telerik.Blazor.DialogFactory Dialogs { get; set; } = default!;
        protected Telerik.Blazor.Components.TelerikStepper Stepper { get; set; } = default!;
        protected bool ShowStepper { get; set; } = false;
        protected int NumberOfSteps { get; set; }
        protected int DeviceCount { get; set; }
        /// <summary>
        /// Set by Initialize, DeviceRegistrationCompleted and the button callbacks. GetTitle
        /// derives the page heading from it.
        /// </summary>
        public AppStartupState StartupState { get; set; }
        /// <summary>
        /// Keeps its default of 1.0 unless the layout service reports browser WebAssembly mode.
        /// </summary>
        private double DetectedZoom { get; set; } = 1.0;

        /// <summary>
        /// Created only on the first render, so it is still null if the page is disposed before
        /// rendering. DisposeAsync checks for that.
        /// </summary>
        private HotKeysContext _hotKeysContext;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Called before Initialize, so the logout runs before any device configuration is
            // read.
            RegisterLoginService.GlobalLogout();

            await Initialize();

            // For browser zoom detection
            if (LayoutService.Mode == LayoutService.EnvironmentMode.BrowserWasm)
            {
                DetectedZoom = LayoutService.Zoom;
            }
        }

        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            // Later renders return here, so the key handler is subscribed and the hot-key context
            // is created only once per page instance.
            if (!firstRender)
            {
                return;
            }
            HotKeys.KeyDown += HotKeys_OnKeyDown;
            _hotKeysContext = HotKeys.CreateContext();
            HotKeyContext.Start();
        }

        private void HotKeys_OnKeyDown(object? sender, Toolbelt.Blazor.HotKeys2.HotKeyDownEventArgs e)
        {
            // prevent crashes
            if (e.Key == Shortcut.Key.Control || e.Key == Shortcut.Key.Alt || e.Key == Shortcut.Key.Shift || e.Key == Shortcut.Key.Meta)
            {
                return;
            }

            // The modifier value is a direct numeric cast of the library's flags, so ModCode
            // values must match the library's modifier bits.
            HotKeyContext.Subject.OnNext(new Common.Models.Actions.Shortcut()
            {
                Code = new Shortcut.Code(e.Code),
                Key = new Shortcut.Key(e.Key),
                Modifier = (Shortcut.ModCode)e.Modifiers
            });
        }

        /// <summary>
        /// Branches on the configuration count. A count of 0 goes to stBackendStartup, 1 loads that
        /// device and switches to stImportBackendData through SetCurrentDeviceContextAndImportData,
        /// and 2 or more goes to stSelectRegisteredDevice. If the single-device query returns null
        /// data, StartupState keeps its current value.
        /// </summary>
        private async Task Initialize()
        {
            DeviceCount = await GetDeviceConfigCount();

            if (DeviceCount == 0)
            {
                StartupState = AppStartupState.stBackendStartup;
            }
            else if (DeviceCount == 1)
            {
                PosDeviceConfigurationItemDto? device = await GetFirstDevice();

                if(device is not null) 
                {
                    await SetCurrentDeviceContextAndImportData(device); 
                }
            }
            else if (DeviceCount > 1)
            {
                StartupState = AppStartupState.stSelectRegisteredDevice;
            }

            ShowStepper = false;
        }

        private string GetTitle()
        {
            // The three registration-related states share one title. stFixRegistration and any
            // other state produce an empty string.
            switch (StartupState)
            {
                case AppStartupState.stSelectRegisteredDevice:
                    return Loc.GetRegisteredDevicesListSelectOrganization();
                case AppStartupState.stImportBackendData:
                    return Loc.GetSynchronizationTitle();
                case AppStartupState.stBackendStartup:
                case AppStartupState.stRegisterDevice:
                case AppStartupState.stRegistrationInProgress:
                    return Loc.GetDeviceRegistrationTitle();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The context is set first. If SetCurrentContext throws, the state is not advanced to
        /// stImportBackendData.
        /// </summary>
        private async Task SetCurrentDeviceContextAndImportData(PosDeviceConfigurationItemDto device)
        {
            await SetCurrentContext(device);
            StartupState = AppStartupState.stImportBackendData;
        }

        protected void OnStartupButtonClicked()
        {
            StartupState = AppStartupState.stRegisterDevice;
        }

        protected void OnContinueButtonClicked()
        {
            // Arguments are forceLoad false and replace false, so this is an in-app navigation
            // that adds a history entry.
            Navigation.NavigateTo("/register", false, false);
        }

        protected void OnFixRegistrationClicked()
        {
            StartupState = AppStartupState.stFixRegistration;
        }

        /// <summary>
        /// Throws when no device is current. If the mediator result is unsuccessful, StartupState
        /// is left unchanged.
        /// </summary>
        protected async Task OnRemoveRegistrationClicked()
        {
            if (AppContext.CurrentPosDevice == null)
            {
                throw new Exception(Loc.GetExceptionDeviceError());
            }

            RemoveRegistrationCommand command = new()
            {
                BusinessPremiseID = AppContext.CurrentPosDevice.BusinessPremiseID,
                CompanyID = AppContext.CurrentPosDevice.CompanyID,
                ElectronicDeviceID = AppContext.CurrentPosDevice.ElectronicDeviceID
            };

            Result result = await Mediator.Send(command);

            if (result.Succeeded is true)
            {
                StartupState = AppStartupState.stRegisterDevice;
            }
        }

        /// <summary>
        /// Counts the configurations again instead of using the passed DTO, then applies the same
        /// branching as Initialize. For example, after a first registration the count becomes 1,
        /// that device is made current and import starts.
        /// </summary>
        protected async Task DeviceRegistrationCompleted(RegisterDeviceDto device)
        {
            DeviceCount = await GetDeviceConfigCount();

            if (DeviceCount == 0)
            {
                StartupState = AppStartupState.stBackendStartup;
            }
            else if (DeviceCount == 1)
            {
                PosDeviceConfigurationItemDto? devicItem = await GetFirstDevice();

                if (devicItem is not null)
                {
                    await SetCurrentDeviceContextAndImportData(devicItem);
                }
            }
            else if (DeviceCount > 1)
            {
                StartupState = AppStartupState.stSelectRegisteredDevice;
            }
        }

        protected void OnRegistrationInProgress()
        {
            StartupState = AppStartupState.stRegistrationInProgress;
        }

        protected void OnRegistrationFailed()
        {
            StartupState = AppStartupState.stRegisterDevice;
        }

        protected Task DeviceSelected(PosDeviceConfigurationItemDto device)
        {
            return SetCurrentDeviceContextAndImportData(device);
        }

        /// <summary>
        /// A null mediator response throws with the localized sales-point error. An unsuccessful
        /// result throws with its ErrorLines.
        /// </summary>
        private async Task<int> GetDeviceConfigCount()
        {
            GetDeviceConfigCountQuery query = new();

            Result<int> countResult = await Mediator.Send(query) ?? throw new Exception(Loc.GetExceptionSalesPointError());

            if (countResult.Succeeded is not true)
            {
                throw new Exception(countResult.ErrorLines);
            }

            return countResult.Data;
        }

        /// <summary>
        /// On success the returned data may still be null, and callers check for that before using
        /// it.
        /// </summary>
        private async Task<PosDeviceConfigurationItemDto?> GetFirstDevice()
        {
            GetFirstDeviceQuery query = new();

            Result<PosDeviceConfigurationItemDto?> deviceResult = await Mediator.Send(query) ?? throw new Exception(Loc.GetExceptionSalesPointError());

            if (deviceResult.Succeeded is not true)
            {
                throw new Exception(deviceResult.ErrorLines);
            }

            return deviceResult.Data;
        }

        /// <summary>
        /// Stores the device as current through the mediator. A null response or a failure throws,
        /// which stops SetCurrentDeviceContextAndImportData before it changes state.
        /// </summary>
        private async Task SetCurrentContext(PosDeviceConfigurationItemDto device)
        {
            SetCurrentPosDeviceCommand command = new()
            {
                PosDevice = device
            };

            Result setResult = await Mediator.Send(command) ?? throw new Exception(Loc.GetExceptionDeviceError());

            if (setResult.Succeeded is not true)
            {
                throw new Exception(setResult.ErrorLines);
            }
        }

        /// <summary>
        /// Does nothing when there is no current MAUI application or when the first window has no
        /// page.
        /// </summary>
        private static void OpenDevTools()
        {
            var mainPage = (MainPage?)Microsoft.Maui.Controls.Application.Current?.Windows[0].Page;
            mainPage?.TryOpenDevToolsWindow();
        }

        /// <summary>
        /// Reverses OnAfterRender: it unsubscribes the key handler, stops the hot-key context and
        /// disposes the library context only if it was created.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            HotKeys.KeyDown -= HotKeys_OnKeyDown;
            HotKeyContext.Stop();
            if (_hotKeysContext is not null)
            {
                await _hotKeysContext.DisposeAsync();
            }
            GC.SuppressFinalize(this);
        }
    }
}
