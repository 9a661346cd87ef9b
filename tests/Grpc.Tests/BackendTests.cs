extern alias backend;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Grpc.Net.Client;
using miteRen.gRPC.Protos;
using BackendServer = backend::Backend.BackendServer;

namespace Grpc.Tests;

/// <summary>Runs the back-end stand-in on 127.0.0.1 and calls it through the client generated in 004.</summary>
public sealed class BackendTests : IAsyncLifetime
{
    private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "grpc-tests-" + Guid.NewGuid().ToString("N"));
    private Microsoft.AspNetCore.Builder.WebApplication app = null!;
    private GrpcChannel channel = null!;

    public async Task InitializeAsync()
    {
        app = BackendServer.Build(dataDirectory, port: 0);
        await app.StartAsync();
        var port = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First()).Port;
        // The stand-in's self-signed certificate is trusted here by its thumbprint only.
        var thumbprint = BackendServer.LoadOrCreateCertificate(dataDirectory).Thumbprint;
        var handler = new SocketsHttpHandler();
        handler.SslOptions.RemoteCertificateValidationCallback = (_, certificate, _, _) =>
            certificate is X509Certificate2 c && c.Thumbprint == thumbprint;
        channel = GrpcChannel.ForAddress($"https://localhost:{port}", new GrpcChannelOptions { HttpHandler = handler });
    }

    public async Task DisposeAsync()
    {
        channel.Dispose();
        await app.StopAsync();
        await app.DisposeAsync();
        Directory.Delete(dataDirectory, true);
    }

    [Fact]
    public async Task Device_registers_with_the_back_end_and_logs_in()
    {
        var auth = new AuthRpc.AuthRpcClient(channel);

        var registered = await auth.RegisterDeviceAsync(new RegisterDeviceRequest { ServerID = "DEMO-1", ClientID = "client-1" });
        Assert.True(registered.Status.Success);
        Assert.Equal("PP1", registered.BusinessPremiseID);

        var login = await auth.LoginAsync(new AuthLoginRequest
        {
            ClientID = "client-1",
            CompanyID = registered.CompanyID,
            BusinessPremiseID = registered.BusinessPremiseID,
            ElectronicDeviceID = registered.ElectronicDeviceID,
        });
        Assert.True(login.Status.Success);
        Assert.NotEmpty(login.APIKey);
    }
}
