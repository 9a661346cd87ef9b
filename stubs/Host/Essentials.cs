// Part of the host stand-in: the platform's share of MAUI Essentials. On plain net10.0 MAUI ships no
// implementation for these (each call throws); a real platform installs its own through the internal
// SetCurrent/SetDefault hooks, which the host calls here before MauiProgram.CreateMauiApp() runs.
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace ProgramHost;

static class Essentials
{
    public static void Install(string dataDirectory, Func<bool> isMainThread, Action<Action> beginInvokeOnMainThread)
    {
        Directory.CreateDirectory(dataDirectory);
        Set(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(dataDirectory, "preferences.json")));
        Set(typeof(Connectivity), "SetCurrent", new HostConnectivity());
        Set(typeof(DeviceDisplay), "SetCurrent", new HostDeviceDisplay());
        Set(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
        Set(typeof(Browser), "SetDefault", new HostBrowser());
        Set(typeof(FileSystem), "SetCurrent", new HostFileSystem(dataDirectory));
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, [isMainThread, beginInvokeOnMainThread]);
    }

    private static void Set(Type owner, string setter, object implementation)
        => owner.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, [implementation]);

    /// <summary>Preferences kept in one JSON file, a section per shared name.</summary>
    sealed class FilePreferences(string path) : IPreferences
    {
        private readonly object _gate = new();

        private JsonObject Load() => File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path))!.AsObject() : new JsonObject();

        private JsonObject Section(JsonObject all, string? sharedName)
        {
            var name = sharedName ?? "";
            if (all[name] is not JsonObject section)
                all[name] = section = new JsonObject();
            return section;
        }

        public bool ContainsKey(string key, string? sharedName = null)
        {
            lock (_gate) return Section(Load(), sharedName).ContainsKey(key);
        }

        public void Remove(string key, string? sharedName = null)
        {
            lock (_gate)
            {
                var all = Load();
                Section(all, sharedName).Remove(key);
                File.WriteAllText(path, all.ToJsonString());
            }
        }

        public void Clear(string? sharedName = null)
        {
            lock (_gate)
            {
                var all = Load();
                all.Remove(sharedName ?? "");
                File.WriteAllText(path, all.ToJsonString());
            }
        }

        public void Set<T>(string key, T value, string? sharedName = null)
        {
            lock (_gate)
            {
                var all = Load();
                Section(all, sharedName)[key] = JsonSerializer.SerializeToNode(value);
                File.WriteAllText(path, all.ToJsonString());
            }
        }

        public T Get<T>(string key, T defaultValue, string? sharedName = null)
        {
            lock (_gate)
            {
                var node = Section(Load(), sharedName)[key];
                // Any type that System.Text.Json can write and read back is stored and returned
                // here. MAUI's Preferences accept only a fixed set of simple types and throw
                // NotSupportedException for the others.
                return node is null ? defaultValue : node.Deserialize<T>()!;
            }
        }
    }

    /// <summary>Network state from the machine's interfaces.</summary>
    sealed class HostConnectivity : IConnectivity
    {
        public HostConnectivity() => NetworkChange.NetworkAvailabilityChanged += (_, _) =>
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));

        private static IEnumerable<NetworkInterface> Up => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);

        public IEnumerable<ConnectionProfile> ConnectionProfiles => Up.Select(n => n.NetworkInterfaceType switch
        {
            NetworkInterfaceType.Wireless80211 => ConnectionProfile.WiFi,
            NetworkInterfaceType.Ethernet or NetworkInterfaceType.GigabitEthernet or NetworkInterfaceType.FastEthernetT => ConnectionProfile.Ethernet,
            _ => ConnectionProfile.Unknown,
        }).Distinct().ToList();

        // The back-end stand-in is on 127.0.0.1, so loopback alone still reaches it.
        public NetworkAccess NetworkAccess => Up.Any() ? NetworkAccess.Internet : NetworkAccess.Local;

        public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;
    }

    /// <summary>The browser window is the display; its size is not known here, so a full-HD screen is reported.</summary>
    sealed class HostDeviceDisplay : IDeviceDisplay
    {
        /// <summary>
        /// KeepScreenOn is only stored here, whereas MAUI keeps the screen awake while it is true.
        /// Likewise, MainDisplayInfoChanged below drops its handlers and never fires, where MAUI
        /// raises it when the display changes.
        /// </summary>
        public bool KeepScreenOn { get; set; }
        public DisplayInfo MainDisplayInfo { get; } = new(1920, 1080, 1, DisplayOrientation.Landscape, DisplayRotation.Rotation0, 60);
        public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
    }

    sealed class HostDeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// Model carries the OS architecture and Manufacturer is empty, where MAUI reports the
        /// device's own model and maker. DeviceType is always Physical, even inside a virtual
        /// machine.
        /// </summary>
        public string Model => RuntimeInformation.OSArchitecture.ToString();
        public string Manufacturer => "";
        public string Name => Environment.MachineName;
        public string VersionString => Environment.OSVersion.Version.ToString();
        public Version Version => Environment.OSVersion.Version;
        public DevicePlatform Platform => DevicePlatform.Create(RuntimeInformation.OSDescription);
        public DeviceIdiom Idiom => DeviceIdiom.Desktop;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    /// <summary>Opens an address with the desktop's opener (xdg-open).</summary>
    sealed class HostBrowser : IBrowser
    {
        /// <summary>
        /// The options are ignored, so launch modes such as an in-app browser have no effect here.
        /// A result of true means only that xdg-open started, not that a page opened.
        /// </summary>
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdg-open", uri.AbsoluteUri) { UseShellExecute = false });
                return Task.FromResult(true);
            }
            catch (Exception)
            {
                return Task.FromResult(false);
            }
        }
    }

    sealed class HostFileSystem(string dataDirectory) : IFileSystem
    {
        public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(dataDirectory, "cache")).FullName;
        public string AppDataDirectory { get; } = dataDirectory;

        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }
}
