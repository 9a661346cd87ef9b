/*
 * Runs BackendServer from a fresh temp data folder that holds the test run's backend.pfx and one
 * given file. Port 0 lets the system pick a free port, and the bound port is read back from the
 * server's addresses. DisposeAsync stops the app before deleting the folder recursively.
 */
extern alias backend;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using StandIns;
using BackendServer = backend::Backend.BackendServer;

namespace Email.Tests;

/// <summary>The back-end stand-in on a free port, with one file in its data folder; removed on dispose.</summary>
internal sealed class ServedBackEnd : IAsyncDisposable
{
    private readonly string data = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N"));
    private WebApplication app = null!;

    public int Port { get; private set; }

    public static async Task<ServedBackEnd> StartWith(string relativeFile, byte[] content)
    {
        var served = new ServedBackEnd();
        // Creates any subfolders that the relative file path needs.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(served.data, relativeFile))!);
        // The back end serves with the certificate this test run trusts.
        File.Copy(Path.Combine(StandInTrust.Directory, "backend.pfx"), Path.Combine(served.data, "backend.pfx"));
        File.WriteAllBytes(Path.Combine(served.data, relativeFile), content);
        served.app = BackendServer.Build(served.data, port: 0);
        await served.app.StartAsync();
        // Port 0 means the real port is known only after start, so it is taken from the first
        // address the server reports.
        served.Port = new Uri(served.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First()).Port;
        return served;
    }

    public async ValueTask DisposeAsync()
    {
        await app.StopAsync();
        Directory.Delete(data, true);
    }
}
