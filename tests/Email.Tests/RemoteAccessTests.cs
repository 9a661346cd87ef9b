/*
 * Checks that RemoteAccessClientServiceWindows downloads the file named by the RemoteAccessClient
 * parameter into the temp folder under the URL's file name. Each test starts a local back end with
 * random bytes under a relative path, points the parameter at that path and compares the saved
 * file byte for byte. The service reads its parameters only through Loader, a DispatchProxy that
 * returns one CommonParamModel.
 */
using System.Reflection;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Presentation.Client.Platforms.Windows.Services;

namespace Email.Tests;

public sealed class RemoteAccessTests
{
    [Fact]
    public async Task Tool_from_the_RemoteAccessClient_address_lands_in_the_temp_folder()
    {
        // A fixed seed gives the same 70,000 bytes on every run.
        var tool = new byte[70_000];
        new Random(3).NextBytes(tool);
        await using var backEnd = await ServedBackEnd.StartWith(Path.Combine("remote-access", "RemoteSupportTest.exe"), tool);
        var parameters = new CommonParamModel { RemoteAccessClient = $"https://localhost:{backEnd.Port}/remote-access/RemoteSupportTest.exe" };
        var service = new RemoteAccessClientServiceWindows(null!, Loader.With(parameters));

        var result = await service.DownloadRemoteAccessClient();

        Assert.True(result.Succeeded, result.ErrorLines);
        Assert.Equal(tool, File.ReadAllBytes(Path.GetTempPath() + "RemoteSupportTest.exe"));
    }

    [Fact]
    public async Task A_shorter_tool_replaces_a_longer_one_left_from_before()
    {
        var tool = new byte[70_000];
        new Random(4).NextBytes(tool);
        // The 100,000 zero bytes left from before are longer than the new file, so the comparison
        // below passes only if the download truncates the file instead of writing over its start.
        File.WriteAllBytes(Path.GetTempPath() + "RemoteSupportOld.exe", new byte[100_000]);
        await using var backEnd = await ServedBackEnd.StartWith(Path.Combine("remote-access", "RemoteSupportOld.exe"), tool);
        var parameters = new CommonParamModel { RemoteAccessClient = $"https://localhost:{backEnd.Port}/remote-access/RemoteSupportOld.exe" };

        var result = await new RemoteAccessClientServiceWindows(null!, Loader.With(parameters)).DownloadRemoteAccessClient();

        Assert.True(result.Succeeded, result.ErrorLines);
        Assert.Equal(tool, File.ReadAllBytes(Path.GetTempPath() + "RemoteSupportOld.exe"));
    }

    /// <summary>A parameters loader that answers CommonParameters and nothing else.</summary>
    public class Loader : DispatchProxy
    {
        private CommonParamModel parameters = null!;

        public static ICommonParametersLoader With(CommonParamModel parameters)
        {
            // Create returns the proxy typed as the interface; casting through object reaches the
            // Loader instance so its field can be set.
            var loader = Create<ICommonParametersLoader, Loader>();
            ((Loader)(object)loader).parameters = parameters;
            return loader;
        }

        /// <summary>
        /// Any member other than the CommonParameters getter throws, so the test fails if the
        /// service asks for anything more.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) =>
            targetMethod?.Name == "get_CommonParameters" ? parameters : throw new NotSupportedException(targetMethod?.Name);
    }
}
