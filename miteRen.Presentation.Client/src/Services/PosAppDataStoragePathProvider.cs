using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Services;
using miteRen.Infrastructure.Client.Persistence.App.Configurations.Model;
using miteRen.Infrastructure.Client.Services;
using System.Text.Json;

namespace miteRen.Presentation.Client.Services;

public class PosAppDataStoragePathProvider : PosAppDataStoragePathProviderBase
{
    private const string DefaultDataFolderName = "Data";
    private const string SettingsFileName = "settings.json";
    private readonly IAppDataDirectoryProvider _appDataDirectoryProvider;

    public PosAppDataStoragePathProvider(IPosAppContext appContext, IAppDataDirectoryProvider appDataDirectoryProvider)
    {
        AppContext = appContext;
        _appDataDirectoryProvider = appDataDirectoryProvider;
        // The default is set first, so it stays in place when settings.json is missing or has no
        // DBPath.
        DataPath = Path.Combine(_appDataDirectoryProvider.AppDataDirectory, DefaultDataFolderName);


        var appConfigPath = Path.Combine(_appDataDirectoryProvider.SettingsDirectory, SettingsFileName);
        if (File.Exists(appConfigPath))
        {
            try
            {
                var json = File.ReadAllText(appConfigPath);
                var appConfiguration = JsonSerializer.Deserialize<ConfigurationFromFile>(json);
                if (!string.IsNullOrWhiteSpace(appConfiguration?.DBPath))
                {
                    DataPath = ResolveConfiguredDbPath(appConfiguration.DBPath);
                }
            }
            catch (Exception)
            {
                // Unreadable or invalid JSON falls back to the default folder rather than failing
                // construction.
                DataPath = Path.Combine(_appDataDirectoryProvider.AppDataDirectory, DefaultDataFolderName);
            }
        }

    }

    /// <summary>
    /// Has a public setter, and every path getter reads it on each call, so assigning it relocates
    /// all database files.
    /// </summary>
    public string DataPath { get; set; }

    public IPosAppContext AppContext { get; }
    /// <summary>
    /// On sandboxed platforms, rooted paths are ignored in favour of the default, and relative ones
    /// go under the app data directory, so "db" becomes &lt;AppData&gt;/db. Elsewhere the
    /// configured path is used unchanged.
    /// </summary>
    private string ResolveConfiguredDbPath(string configuredPath)
    {
        if (_appDataDirectoryProvider.IsSandboxedPlatform)
        {
            if (Path.IsPathRooted(configuredPath))
            {
                return Path.Combine(_appDataDirectoryProvider.AppDataDirectory, DefaultDataFolderName);
            }

            return Path.Combine(_appDataDirectoryProvider.AppDataDirectory, configuredPath);
        }

        return configuredPath;
    }

    private string GetDataDirectory()
    {
        // Falls back to the folder name "Test" when there is no current device or its CompanyID is
        // null.
        var dataFolderName = this.AppContext.CurrentPosDevice?.CompanyID ?? "Test";
        return Path.Combine(GetAppDataStoragePath(), "companies", dataFolderName);
    }

    public override void EnsureAppDataStoragePath()
    {
        // Directory.CreateDirectory also creates missing parent folders and does nothing if the
        // directory already exists.
        Directory.CreateDirectory(GetDataDirectory());
    }

    public override string GetAppDataStoragePath()
    {
        return DataPath;
    }

    public override string GetCodeTableDbFilePath()
    {
        // For company "C1", this gives <DataPath>/companies/C1/miteRen_codetable.db. The new and
        // old variants sit beside it.
        return Path.Combine(GetDataDirectory(), "miteRen_codetable.db");
    }

    public override string GetNewCodeTableDbFilePath()
    {
        return Path.Combine(GetDataDirectory(), "miteRen_new_codetable.db");
    }

    public override string GetOldCodeTableDbFilePath()
    {
        return Path.Combine(GetDataDirectory(), "miteRen_old_codetable.db");
    }

    public override string GetMainDBFilePath()
    {
        return Path.Combine(GetDataDirectory(), "miteRen.db");
    }
}
