using miteRen.Device.Common.Services;

namespace miteRen.Device.Windows;

/// <summary>
/// Windows implementation of App data provider. Returns the current application base directory.
/// </summary>
public sealed class WindowsAppDataDirectoryProvider : IAppDataDirectoryProvider
{
    /// <summary>
    /// Both directories resolve to the application base directory, so settings share the app's
    /// folder.
    /// </summary>
    public string AppDataDirectory => AppDomain.CurrentDomain.BaseDirectory;

    public string SettingsDirectory => AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>
    /// Windows has no sandbox restrictions, so this is always false.
    /// </summary>
    public bool IsSandboxedPlatform => false;
}
