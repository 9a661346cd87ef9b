/*
 * Reads settings.json beside the executable once, at construction, to find the folder that holds
 * config.json, and GetAppConfigFilePath builds the full path from that folder. A missing file,
 * unreadable JSON or an absent ConfigFile value all leave ConfigFilePath empty, and the getter
 * then returns an empty string instead of a path.
 */
using miteRen.Core.Application.Client.Services;
using System.IO;
using miteRen.Infrastructure.Client.Persistence.App.Configurations.Model;
using System.Reflection.Metadata;
using System.Text.Json;

namespace miteRen.Presentation.Client.Services;

public class PosPathProvider : IPosPathProvider
{
    public string ConfigFilePath { get; set; }

    public PosPathProvider()
    {
        // Initialize from file if available
        ConfigFilePath = string.Empty;
        
        string settingsFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.json");
        if (File.Exists(settingsFilePath))
        {
            try
            {
                var json = File.ReadAllText(settingsFilePath);
                var config = System.Text.Json.JsonSerializer.Deserialize<ConfigurationFromFile>(json);
                // Deserialize returns null for a JSON null, and ConfigFile may itself be null;
                // both end as an empty string.
                ConfigFilePath = config?.ConfigFile ?? string.Empty;
            }
            catch (Exception)
            {
                ConfigFilePath = string.Empty;
            }
        }
    }

    /// <summary>
    /// Uses path that is set in the settings.json file. 
    /// </summary>
    public string GetAppConfigFilePath()
    {
        if (string.IsNullOrEmpty(ConfigFilePath))
        {
            return string.Empty;
        }
        // For example, ConfigFile "pos" gives "pos/config.json", using the platform's separator.
        return Path.Combine(ConfigFilePath,"config.json");
    }
}
