/*
 * Controls the main window's presentation and saves its size, position and mode through mediator
 * commands. The host must assign AppWindow before these methods have any effect; while it is null,
 * every window call is skipped and IsFullScreen returns false. SetupWindow reads the saved
 * configuration and applies, in order of priority, kiosk full screen, a maximized overlapped
 * window, or an explicit size and position. The Update methods write back the state for each
 * window mode.
 */
using MediatR;
using Microsoft.UI.Xaml;
using miteRen.Common.Helpers;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Presentation.Client.Services.Page;
using Windows.Graphics;
using WinRT.Interop;
using static System.Net.Mime.MediaTypeNames;

namespace miteRen.Presentation.Client.Platforms.Windows.Services
{
    public class WindowsPageService : IPageService
    {
        private readonly IMediator Mediator;

        public WindowsPageService(IMediator mediator)
        {
            Mediator = mediator;
        }
        
		public Microsoft.UI.Windowing.AppWindow? AppWindow { get; set; }

        /// <summary>
        /// Switches between full screen and the normal overlapped presenter, depending on the
        /// current presenter kind.
        /// </summary>
        public void ToggleFullScreen()
        {
            if(IsFullScreen())
            {
                ExitFullScreen();
            }
            else
            {
                EnterFullScreen();
            }
        }

        public bool IsFullScreen()
        {
            return AppWindow?.Presenter.Kind == Microsoft.UI.Windowing.AppWindowPresenterKind.FullScreen;
        }

        public void EnterFullScreen()
        {
            AppWindow?.SetPresenter(Microsoft.UI.Windowing.AppWindowPresenterKind.FullScreen);
        }

        public void ExitFullScreen()
        {
            AppWindow?.SetPresenter(Microsoft.UI.Windowing.AppWindowPresenterKind.Overlapped);
        }

        public async Task<WindowConfigurationDto> GetWindowConfig()
        {
            var query = new GetWindowConfigQuery();
            return await Mediator.Send(query);
        }

        public async Task SetupWindow()
        {
            var config = await GetWindowConfig();

            // The saved state text is parsed into the presenter state enum used below. Kiosk mode
            // is checked first, so it wins over any saved state.
            Microsoft.UI.Windowing.OverlappedPresenterState presenterState = EnumHelper<Microsoft.UI.Windowing.OverlappedPresenterState>.Parse(config.State);

            if(config.KioskEnabled)
            {
                AppWindow?.SetPresenter(Microsoft.UI.Windowing.AppWindowPresenterKind.FullScreen);
            }
            else if(presenterState == Microsoft.UI.Windowing.OverlappedPresenterState.Maximized)
            {
                (AppWindow?.Presenter as Microsoft.UI.Windowing.OverlappedPresenter)?.Maximize();
            }
            else
            {
                // The maximize branch above acts only when the current presenter is an overlapped
                // one. Otherwise the saved size is applied and each anchor coordinate is clamped
                // to zero or more, so a saved position of -8, -8 places the window at 0, 0.
                AppWindow?.Resize(new SizeInt32((int)config.Width, (int)config.Height));
                AppWindow?.Move(new PointInt32(Math.Max((int)config.AnchorX, 0), Math.Max((int)config.AnchorY, 0)));
            }
        }

        public async Task UpdateMinimizedConfig(Microsoft.UI.Windowing.AppWindowPresenter Presenter, PointInt32 Position)
        {
            // Always records the Restored state with a fixed size of 1904 by 990 rather than the
            // window's current size; only the position is taken from the window.
            var State = Microsoft.UI.Windowing.OverlappedPresenterState.Restored;

            var command = new UpdateWindowConfigCommand()
            {
                Height = 990,
                Width = 1904,
                AnchorX = Position.X,
                AnchorY = Position.Y,
                State = State.ToString(),
                Kiosk = false
            };

            await Mediator.Send(command);
        }

        public async Task UpdateMaximizedConfig(Microsoft.UI.Windowing.AppWindowPresenter Presenter, PointInt32 Position, SizeInt32 Size)
        {
            // Stores the maximized state together with the size and position passed in. On the
            // next start SetupWindow maximizes again and does not apply these values.
            var State = Microsoft.UI.Windowing.OverlappedPresenterState.Maximized;

            var command = new UpdateWindowConfigCommand()
            {
                Height = Size.Height,
                Width = Size.Width,
                AnchorX = Position.X,
                AnchorY = Position.Y,
                State = State.ToString(),
                Kiosk = false
            };

            await Mediator.Send(command);
        }

        public async Task UpdateOtherConfig(Microsoft.UI.Windowing.AppWindowPresenter Presenter, PointInt32 Position, SizeInt32 Size)
        {
            // Any other window state is saved as Restored with its actual size and position, which
            // SetupWindow later applies through Resize and Move.
            var State = Microsoft.UI.Windowing.OverlappedPresenterState.Restored;

            var command = new UpdateWindowConfigCommand()
            {
                Height = Size.Height,
                Width = Size.Width,
                AnchorX = Position.X,
                AnchorY = Position.Y,
                State = State.ToString(),
                Kiosk = false
            };

            await Mediator.Send(command);
        }

        public async Task UpdateKioskConfig(Microsoft.UI.Windowing.AppWindowPresenter Presenter)
        {
            // Only Kiosk is assigned on this command; the size, position and state fields are left
            // unassigned.
            var command = new UpdateWindowConfigCommand()
            {
                Kiosk = true
            };
            await Mediator.Send(command);
        }
    }
}
