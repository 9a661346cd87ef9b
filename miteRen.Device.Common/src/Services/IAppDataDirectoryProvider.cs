namespace miteRen.Device.Common.Services;

/// <summary>
/// Abstracts the appDataDirectory lookup.
/// </summary>
public interface IAppDataDirectoryProvider
{
    /// <summary>Device-specific application data directory.</summary>
    string AppDataDirectory { get; }

    /// <summary>Common settings directory.</summary>
    string SettingsDirectory { get; }

    /// <summary>
    /// True when the implementation runs on a sandboxed platform.
    /// </summary>
    bool IsSandboxedPlatform { get; }
}
