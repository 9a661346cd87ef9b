namespace miteRen.Presentation.Client.Services.CustomerDisplay;

/// <summary>A display the customer display window can be placed on.</summary>
public sealed class CustomerDisplayMonitorInfo
{
    public string Id { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;
}

/// <summary>The saved monitor choice; both are null when none was chosen.</summary>
public sealed record CustomerDisplayMonitorSelection(string? MonitorId, string? MonitorName);
