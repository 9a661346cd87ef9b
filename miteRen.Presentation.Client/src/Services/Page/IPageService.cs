/*
 * Declares the Windows main window service: it holds the WinUI AppWindow, switches full screen,
 * and reads or sets up the saved window configuration. It also stores the window's state per
 * presenter case. The minimized update records a position, the maximized and other updates record
 * a position and a size, and the kiosk update records only the presenter.
 */
using Microsoft.UI.Windowing;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using Windows.Graphics;

namespace miteRen.Presentation.Client.Services.Page
{
    /// <summary>
    /// The main window's full-screen state and its saved position, size and state
    /// (implemented by Platforms/Windows/Services/WindowsPageService).
    /// </summary>
    public interface IPageService
    {
        AppWindow? AppWindow { get; set; }

        void ToggleFullScreen();
        bool IsFullScreen();
        void EnterFullScreen();
        void ExitFullScreen();
        Task<WindowConfigurationDto> GetWindowConfig();
        Task SetupWindow();
        Task UpdateMinimizedConfig(AppWindowPresenter presenter, PointInt32 windowPosition);
        Task UpdateMaximizedConfig(AppWindowPresenter presenter, PointInt32 windowPosition, SizeInt32 windowSize);
        Task UpdateOtherConfig(AppWindowPresenter presenter, PointInt32 windowPosition, SizeInt32 windowSize);
        Task UpdateKioskConfig(AppWindowPresenter presenter);
    }
}
