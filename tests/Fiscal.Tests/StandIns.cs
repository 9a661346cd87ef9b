using System.Text.Json;
using FiscalStandIn;

namespace Fiscal.Tests;

/// <summary>
/// Starts the FURS and CIS stand-ins once for all tests and points the program at them through its
/// settings.json (FURSUrl, CISUrl), which the program reads once per process. The clients check the
/// server certificate (FURS outside test mode), so the stand-ins' certificates are trusted while they run.
/// </summary>
public sealed class StandIns : IAsyncLifetime
{
    public FursServer Furs { get; } = new() { TrustCertificate = true };
    public CisServer Cis { get; } = new() { TrustCertificate = true };

    public async Task InitializeAsync()
    {
        await Furs.StartAsync();
        await Cis.StartAsync();
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"),
            JsonSerializer.Serialize(new { FURSUrl = Furs.BaseAddress, CISUrl = Cis.Address }));
    }

    public async Task DisposeAsync()
    {
        await Furs.Stop();
        await Cis.Stop();
    }
}

[CollectionDefinition(nameof(StandIns))]
public class StandInsCollection : ICollectionFixture<StandIns>;
