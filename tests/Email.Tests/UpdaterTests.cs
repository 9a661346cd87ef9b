/*
 * Checks that UpdaterService.DownloadLastVersion, given only the back end's base address, fetches
 * installer/miteRen.exe from it and saves exactly those 150,000 bytes as miteRen.exe in the temp
 * folder; only the channel provider is real, the other constructor arguments are null.
 */
using miteRen.Core.Application.Client.Features.Updater.Queries;
using miteRen.gRPC.Client;
using miteRen.Infrastructure.Client.Services;

namespace Email.Tests;

public sealed class UpdaterTests
{
    [Fact]
    public async Task Installer_from_the_back_end_lands_in_the_temp_file()
    {
        var installer = new byte[150_000];
        new Random(7).NextBytes(installer);
        await using var backEnd = await ServedBackEnd.StartWith(Path.Combine("installer", "miteRen.exe"), installer);
        var updater = new UpdaterService(null!, null!, new GrpcChannelProvider(), null!, null!);

        Assert.True(await updater.DownloadLastVersion(new GetInstallerQuery { Url = $"https://localhost:{backEnd.Port}" }, CancellationToken.None));
        Assert.Equal(installer, File.ReadAllBytes(Path.GetTempPath() + "miteRen.exe"));
    }
}
