extern alias backend;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Features.Updater.Queries;
using miteRen.gRPC.Client;
using miteRen.Infrastructure.Client.Services;
using StandIns;
using BackendServer = backend::Backend.BackendServer;

namespace Email.Tests;

public sealed class UpdaterTests
{
    [Fact]
    public async Task Installer_from_the_back_end_lands_in_the_temp_file()
    {
        var data = Path.Combine(Path.GetTempPath(), "updater-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(data, "installer"));
        // The back end serves with the certificate this test run trusts.
        File.Copy(Path.Combine(StandInTrust.Directory, "backend.pfx"), Path.Combine(data, "backend.pfx"));
        var installer = new byte[150_000];
        new Random(7).NextBytes(installer);
        File.WriteAllBytes(Path.Combine(data, "installer", "miteRen.exe"), installer);
        var app = BackendServer.Build(data, port: 0);
        await app.StartAsync();
        try
        {
            var port = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First()).Port;
            var updater = new UpdaterService(null!, null!, new GrpcChannelProvider(), null!, null!);

            Assert.True(await updater.DownloadLastVersion(new GetInstallerQuery { Url = $"https://localhost:{port}" }, CancellationToken.None));
            Assert.Equal(installer, File.ReadAllBytes(Path.GetTempPath() + "miteRen.exe"));
        }
        finally
        {
            await app.StopAsync();
            Directory.Delete(data, true);
        }
    }
}
