/*
 * Detects whether the app runs in a container and builds the data directories. On Linux these sit
 * under the application's base directory and elsewhere under the common application data folder,
 * with a fixed product folder and a Versions subfolder below that.
 */
using System;
using System.IO;

namespace miteRen.Common.Helpers;

public static class ServerEnvironmentHelper
{
    public static bool IsRunningInDocker()
    {
        // Either container environment variable set to true in any casing, or the presence of
        // /.dockerenv, counts as Docker.
        if(string.Equals(Environment.GetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINER"), "true", StringComparison.OrdinalIgnoreCase)||
           string.Equals(Environment.GetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINERS"), "true", StringComparison.OrdinalIgnoreCase)||
           File.Exists("/.dockerenv")) return true;

        return false;
    }
    
    public static string GetDataPath()
    {
        return OperatingSystem.IsLinux() ? AppContext.BaseDirectory : Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
    }

    public static string GetAppDataPath()
    {
        var dataPath = GetDataPath();
        var appProductName = "miteRen";
        return Path.Combine(dataPath, appProductName);
    }

    public static string GetVersionPath()
    {
        return Path.Combine(GetAppDataPath(), "Versions");
    }
}
