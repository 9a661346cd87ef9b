using System.Text.Json;
using miteRen.Infrastructure.Client.Persistence.App.Configurations.Model;

namespace miteRen.Infrastructure.Client.Helpers;

/// <summary>
/// Lets settings.json in the program folder (FURSUrl, CISUrl, DownloadUrl) point the fiscal services
/// and the public installer download at another address; without a setting the built-in address
/// passed in is used.
/// </summary>
public static class FiscalAddressSettings
{
    private static readonly Lazy<ConfigurationFromFile?> Settings = new(Load);

    public static string FURS(string defaultUrl) => Pick(Settings.Value?.FURSUrl, defaultUrl);

    public static string CIS(string defaultUrl) => Pick(Settings.Value?.CISUrl, defaultUrl);

    public static string Download(string defaultUrl) => Pick(Settings.Value?.DownloadUrl, defaultUrl);

    private static string Pick(string? configured, string defaultUrl)
        => string.IsNullOrWhiteSpace(configured) ? defaultUrl : configured;

    private static ConfigurationFromFile? Load()
    {
        var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.json");
        if (!File.Exists(path))
        {
            return null;
        }

        try
        {
            return JsonSerializer.Deserialize<ConfigurationFromFile>(File.ReadAllText(path));
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
