using miteRen.Presentation.Client.Enumerations;
using Microsoft.Maui.Devices;

namespace miteRen.Presentation.Client.Services;



public class LayoutService
{
    public event Action? OnChange;
    public event Action? OnScreenModeChanged;

    public double Width { get; private set; }
    public double Height { get; private set; }

    /// <summary>
    /// At 800 or wider the zoom is 1. Below that it is the square root of width/800, clamped to
    /// 0.8..1; for example width 600 gives sqrt(0.75) ≈ 0.866. A width of 0 (not yet measured) also
    /// gives 1.
    /// </summary>
    public double Zoom
    {
        get
        {
            if (Width == 0)
                return 1;

            if (Width >= 800)
                return 1.0;

            return Math.Clamp(Math.Pow(Width / 800, 0.5), 0.8, 1.0);
        }
    }
    public ScreenMode Mode => ScreenMode.Landscape;

    /// <summary>
    /// The environments a layout can run in. This program runs in the MAUI web view, never as a
    /// browser WebAssembly build, so no screen mode equals BrowserWasm.
    /// </summary>
    public static class EnvironmentMode
    {
        public const ScreenMode BrowserWasm = (ScreenMode)(-1);
    }

    public bool? IsMobile => false;
    public bool? IsTablet => false;
    public bool? IsDesktop => true;

    public void Update(double widthPx, double heightPx)
    {
        // Pixel sizes are turned into device-independent units, so the 800 threshold in Zoom is in
        // those units.
        var density = DeviceDisplay.Current.MainDisplayInfo.Density;

        var width = widthPx / density;
        var height = heightPx / density;

        // An unchanged size raises no events.
        if (Width == width && Height == height) return;

        var oldMode = Mode;

        Width = width;
        Height = height;

        OnChange?.Invoke();

        // Mode is always Landscape, so this event is never raised as it stands.
        if (Mode != oldMode)
        {
            OnScreenModeChanged?.Invoke();
        }
    }
}
