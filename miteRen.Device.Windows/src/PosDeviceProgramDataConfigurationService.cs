/*
 * Stores the device configuration as JSON and a client identifier as plain text in a miteRen
 * folder under the machine-wide common application data directory. The getters return null or an
 * empty string when a file is missing or unreadable. GetConfiguration also returns null when its
 * file is blank or not valid JSON. The setters create the folder first and replace the whole file.
 * The Has methods read the files again and, unlike the getters, let read errors propagate.
 */
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Device.Common.Interfaces;
using System.Text.Json;

namespace miteRen.Device.Windows;

public class PosDeviceProgramDataConfigurationService : IPosDeviceConfigurationService
{
    #region Constructors

    public PosDeviceProgramDataConfigurationService()
    {
    }

    #endregion Constructors

    #region Public Methods

    public PosDeviceConfiguration? GetConfiguration()
    {
        if (!File.Exists(ConfigPath))
        {
            return null;
        }

        try
        {
            string json = File.ReadAllText(ConfigPath);


            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            // Deserialize also returns null for the JSON literal null, and any parse failure lands
            // in the catch below.
            return JsonSerializer.Deserialize<PosDeviceConfiguration>(json);
        }
        catch
        {
            return null;
        }
    }

    public void SetConfiguration(PosDeviceConfiguration config)
    {
        if (config == null)
        {
            throw new Exception("SetConfiguration(PosDeviceConfiguration config) -> config is null");
        }

        // Creating the folder first lets the first save succeed on a fresh machine; the call does
        // nothing when the folder already exists.
        Directory.CreateDirectory(BasePath);

        string json = JsonSerializer.Serialize(config);
        File.WriteAllText(ConfigPath, json);
    }


    public string GetClientId()
    {
        if (!File.Exists(ClientIdPath))
        {
            return "";
        }

        try
        {
            // The text is returned as stored, so a trailing newline or whitespace in the file is
            // kept.
            return File.ReadAllText(ClientIdPath);
        }
        catch
        {
            return "";
        }
    }

    public void SetClientId(string clientId)
    {
        Directory.CreateDirectory(BasePath);
        File.WriteAllText(ClientIdPath, clientId);
    }

    public bool HasConfiguration()
    {
        // The && short-circuits, so the file is read only when it exists; the content is not
        // checked to be valid JSON.
        return File.Exists(ConfigPath) && !string.IsNullOrWhiteSpace(File.ReadAllText(ConfigPath));
    }

    public bool HasClientId()
    {
        return File.Exists(ClientIdPath) && !string.IsNullOrWhiteSpace(File.ReadAllText(ClientIdPath));
    }

    #endregion Public Methods

    #region Static Fields

    /// <summary>
    /// CommonApplicationData is shared by all users on the machine rather than being per-user.
    /// </summary>
    private static readonly string BasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "miteRen");

    private static readonly string ConfigPath = Path.Combine(BasePath, "device.json");
    private static readonly string ClientIdPath = Path.Combine(BasePath, "clientid.txt");

    #endregion Static Fields
}
