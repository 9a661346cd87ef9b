using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace miteRen.Presentation.Client.Services.CustomerDisplay;

/// <summary>
/// Lists the displays the customer display can use and keeps the chosen one in the preferences.
/// MAUI reports the main display only, so the list holds that one.
/// </summary>
public sealed class CustomerDisplayMonitorService
{
    private const string MonitorIdKey = "CustomerDisplayMonitorId";
    private const string MonitorNameKey = "CustomerDisplayMonitorName";

    public IReadOnlyList<CustomerDisplayMonitorInfo> GetDisplays()
    {
        var info = DeviceDisplay.Current.MainDisplayInfo;
        return [new CustomerDisplayMonitorInfo { Id = "0", Name = $"{info.Width:0}×{info.Height:0}" }];
    }

    public CustomerDisplayMonitorSelection GetSelection()
    {
        var id = Preferences.Default.Get<string?>(MonitorIdKey, null);
        var name = Preferences.Default.Get<string?>(MonitorNameKey, null);
        return new CustomerDisplayMonitorSelection(string.IsNullOrEmpty(id) ? null : id, string.IsNullOrEmpty(name) ? null : name);
    }

    public void SaveSelection(string? monitorId, string? monitorName)
    {
        if (string.IsNullOrEmpty(monitorId))
        {
            Preferences.Default.Remove(MonitorIdKey);
            Preferences.Default.Remove(MonitorNameKey);
            return;
        }
        Preferences.Default.Set(MonitorIdKey, monitorId);
        Preferences.Default.Set(MonitorNameKey, monitorName ?? string.Empty);
    }
}
