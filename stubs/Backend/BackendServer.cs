// Stand-in for the back end (gRPC server): builds the ASP.NET Core host on 127.0.0.1 over TLS with a
// self-signed certificate for "localhost" that it makes once and keeps beside its data.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Backend;

public static class BackendServer
{
    public const int DefaultPort = 7215;

    public static WebApplication Build(string dataDirectory, int port = DefaultPort, string? seedFile = null)
    {
        var certificate = LoadOrCreateCertificate(dataDirectory);
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.ConfigureKestrel(kestrel =>
            kestrel.Listen(IPAddress.Loopback, port, listen =>
            {
                listen.Protocols = Microsoft.AspNetCore.Server.Kestrel.Core.HttpProtocols.Http1AndHttp2;
                listen.UseHttps(certificate);
            }));
        builder.Services.AddGrpc();
        builder.Services.AddSingleton<Grpc.HealthCheck.HealthServiceImpl>();
        builder.Services.AddSingleton(new Store(seedFile ?? Path.Combine(AppContext.BaseDirectory, "seed.json"), dataDirectory));

        var app = builder.Build();
        app.MapGrpcService<Services.AuthRpcService>();
        app.MapGrpcService<Services.InvoicesService>();
        app.MapGrpcService<Services.DeliveryNotesService>();
        app.MapGrpcService<Services.RegisterService>();
        app.MapGrpcService<Services.LegalPersonsService>();
        app.MapGrpcService<Services.ParametersService>();
        app.MapGrpcService<Services.TileSchemasService>();
        app.MapGrpcService<Services.VersionService>();
        app.MapGrpcService<Services.CodeTableService>();
        app.MapGrpcService<Services.ItemsService>();
        app.MapGrpcService<Services.ItemInventoryService>();
        app.MapGrpcService<Services.BatchNumbersService>();
        app.MapGrpcService<Services.SerialNumbersService>();
        app.MapGrpcService<Services.VoucherService>();
        app.MapGrpcService<Services.GiftCardsService>();
        app.MapGrpcService<Services.LoyalityCardService>();
        app.MapGrpcService<Services.BusinessDirectoryService>();
        app.MapGrpcService<Services.VpiService>();
        app.MapGrpcService<Services.CustomerDisplayService>();
        app.MapGrpcService<Services.WarehouseService>();
        app.MapGrpcService<Services.TimeService>();
        // The remote-access tool the RemoteAccessClient parameter points at: files in the data folder's remote-access/.
        app.MapGet("/remote-access/{file}", (string file) =>
            Results.File(Path.Combine(dataDirectory, "remote-access", Path.GetFileName(file)), "application/octet-stream"));
        // The public client installer (the client's DownloadUrl + miteRen<channel>.exe): files in the data folder's installer/.
        app.MapGet("/datoteke/{file}", (string file) =>
            Results.File(Path.Combine(dataDirectory, "installer", Path.GetFileName(file)), "application/octet-stream"));
        // The client watches the overall health ("") to show whether the back end is reachable.
        app.Services.GetRequiredService<Grpc.HealthCheck.HealthServiceImpl>().SetStatus("", Grpc.Health.V1.HealthCheckResponse.Types.ServingStatus.Serving);
        app.MapGrpcService<Grpc.HealthCheck.HealthServiceImpl>();
        return app;
    }

    /// <summary>
    /// Reads backend.pfx from the data folder, or makes a self-signed certificate for localhost and
    /// 127.0.0.1 and writes it there (backend.pfx for the server, backend.crt to trust on the client).
    /// </summary>
    public static X509Certificate2 LoadOrCreateCertificate(string dataDirectory)
    {
        Directory.CreateDirectory(dataDirectory);
        var pfx = Path.Combine(dataDirectory, "backend.pfx");
        if (File.Exists(pfx))
            return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);

        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("localhost");
        san.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(san.Build());
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
        using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2));
        File.WriteAllBytes(pfx, created.Export(X509ContentType.Pfx));
        File.WriteAllText(Path.Combine(dataDirectory, "backend.crt"), created.ExportCertificatePem());
        return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
    }
}
