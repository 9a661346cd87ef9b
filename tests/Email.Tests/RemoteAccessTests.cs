extern alias backend;
using System.Reflection;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Presentation.Client.Platforms.Windows.Services;
using StandIns;
using BackendServer = backend::Backend.BackendServer;

namespace Email.Tests;

public sealed class RemoteAccessTests
{
    [Fact]
    public async Task Tool_from_the_RemoteAccessClient_address_lands_in_the_temp_folder()
    {
        var data = Path.Combine(Path.GetTempPath(), "remote-access-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(data, "remote-access"));
        File.Copy(Path.Combine(StandInTrust.Directory, "backend.pfx"), Path.Combine(data, "backend.pfx"));
        var tool = new byte[70_000];
        new Random(3).NextBytes(tool);
        File.WriteAllBytes(Path.Combine(data, "remote-access", "RemoteSupportTest.exe"), tool);
        var app = BackendServer.Build(data, port: 0);
        await app.StartAsync();
        try
        {
            var port = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First()).Port;
            var parameters = new CommonParamModel { RemoteAccessClient = $"https://localhost:{port}/remote-access/RemoteSupportTest.exe" };
            var service = new RemoteAccessClientServiceWindows(null!, Loader.With(parameters));

            var result = await service.DownloadRemoteAccessClient();

            Assert.True(result.Succeeded, result.ErrorLines);
            Assert.Equal(tool, File.ReadAllBytes(Path.GetTempPath() + "RemoteSupportTest.exe"));
        }
        finally
        {
            await app.StopAsync();
            Directory.Delete(data, true);
        }
    }

    /// <summary>A parameters loader that answers CommonParameters and nothing else.</summary>
    public class Loader : DispatchProxy
    {
        private CommonParamModel parameters = null!;

        public static ICommonParametersLoader With(CommonParamModel parameters)
        {
            var loader = Create<ICommonParametersLoader, Loader>();
            ((Loader)(object)loader).parameters = parameters;
            return loader;
        }

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) =>
            targetMethod?.Name == "get_CommonParameters" ? parameters : throw new NotSupportedException(targetMethod?.Name);
    }
}
