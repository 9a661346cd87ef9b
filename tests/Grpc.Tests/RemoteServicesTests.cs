/*
 * Starts the back-end server from the aliased backend assembly in a temporary folder. It then
 * drives that server over HTTPS through the client's remote services: device registration and
 * login, an invoice stored and read back, and a delivery note read back with its VAT rate looked
 * up by date. xUnit makes a new instance for each test, so InitializeAsync gives every test its
 * own folder, server and AutoMapper provider. Every service below is built from that provider and
 * from the URL set there. DisposeAsync releases them and deletes the folder.
 */
extern alias backend;
using AutoMapper;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.RPC.Auth.Commands;
using miteRen.Core.Application.Client.Features.RPC.Auth.Queries;
using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Commands;
using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Queries;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.Infrastructure.Client.Services;
using miteRen.Infrastructure.Client.Services.DeliveryNote;
using miteRen.Infrastructure.Client.Services.Invoice;
using miteRen.Presentation.Client.Services;
using BackendServer = backend::Backend.BackendServer;

using StandIns;

namespace Grpc.Tests;

/// <summary>
/// Calls the back-end stand-in through 014's remote services, built from the program's own channel provider,
/// AutoMapper registration and version service. The stand-in's certificate is trusted through the test
/// process's SSL_CERT_FILE (see StandInTrust), since the program's channel accepts only certificates that validate.
/// </summary>
public sealed class RemoteServicesTests : IAsyncLifetime
{
    /// <summary>
    /// A Guid in "N" form gives each instance a folder of its own, so tests do not share server
    /// data.
    /// </summary>
    private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "grpc-remote-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// These three are set in InitializeAsync; the null! initializers only hold until then.
    /// </summary>
    private Microsoft.AspNetCore.Builder.WebApplication app = null!;
    private ServiceProvider services = null!;
    private string url = null!;

    public async Task InitializeAsync()
    {
        // The stand-in serves the certificate that StandInTrust made trusted.
        Directory.CreateDirectory(dataDirectory);
        // Copies the certificate pair made at module load into this server's folder, so the server
        // presents the certificate this process trusts.
        foreach (var file in new[] { "backend.pfx", "backend.crt" })
            File.Copy(Path.Combine(StandInTrust.Directory, file), Path.Combine(dataDirectory, file));
        // Port 0 leaves the choice of a free port to the system; the real port is only known once
        // StartAsync has bound it.
        app = BackendServer.Build(dataDirectory, port: 0);
        await app.StartAsync();
        var port = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First()).Port;
        url = $"https://localhost:{port}";

        // As 008 ServiceExtensions.AddAutoMapperConfigurations registers AutoMapper.
        services = new ServiceCollection().AddAutoMapper(cfg =>
        {
            // The profiles found in these three assemblies make up the maps between DTOs and gRPC
            // messages that the remote services use.
            cfg.AddMaps("miteRen.Presentation.Client");
            cfg.AddMaps("miteRen.gRPC");
            cfg.AddMaps("miteRen.Infrastructure.Client");
        }).BuildServiceProvider();
    }

    /// <summary>
    /// Teardown runs in reverse order of setup, and the folder is deleted only after the server has
    /// stopped and been disposed.
    /// </summary>
    public async Task DisposeAsync()
    {
        await services.DisposeAsync();
        await app.StopAsync();
        await app.DisposeAsync();
        Directory.Delete(dataDirectory, true);
    }

    [Fact]
    public async Task Device_registers_and_logs_in_through_AuthClientService()
    {
        // The service gets the mapper resolved from the provider and also the provider itself.
        var auth = new AuthClientService(services.GetRequiredService<IMapper>(), new GrpcChannelProvider(), services, new VersionService());

        // Registration returns the company, premise and device IDs that the login below has to
        // send back.
        var device = await auth.RegisterDevice(new RegisterDeviceCommand { Url = url, ServerID = "DEMO-1", ClientID = "client-1" });
        Assert.True(device.Status.Success);

        var login = await auth.Login(new GetLoginQuery
        {
            Url = url,
            ClientID = "client-1",
            CompanyID = device.CompanyID,
            BusinessPremiseID = device.BusinessPremiseID,
            ElectronicDeviceID = device.ElectronicDeviceID,
        });
        // A successful login returns the API key that later calls carry as their bearer token.
        Assert.True(login.Status.Success);
        Assert.NotEmpty(login.APIKey);
    }

    [Fact]
    public async Task Invoice_set_through_InvoiceRemoteService_comes_back_from_GetInvoice()
    {
        // The stand-in takes invoices only from a device signed in with its key.
        var auth = new AuthClientService(services.GetRequiredService<IMapper>(), new GrpcChannelProvider(), services, new VersionService());
        var device = await auth.RegisterDevice(new RegisterDeviceCommand { Url = url, ServerID = "DEMO-1", ClientID = "client-1" });
        var login = await auth.Login(new GetLoginQuery { Url = url, ClientID = "client-1", CompanyID = device.CompanyID, BusinessPremiseID = device.BusinessPremiseID, ElectronicDeviceID = device.ElectronicDeviceID });
        // The last two dependencies are given as null!; this test calls only SetInvoices and
        // GetInvoice on this service.
        var invoices = new InvoiceRemoteService(services.GetRequiredService<IMapper>(), new GrpcChannelProvider(), new VersionService(), null!, null!);
        // Year, premise and device form the key by which the invoice is read back below.
        var invoice = new InvoiceDto { Year = 2026, BusinessPremiseId = "PP1", ElectronicDeviceId = "BLG1" };

        // RequestInvoiceNumber asks the server to number the invoice.
        var set = new SetInvoicesCommand { Url = url, Invoices = [invoice], RequestInvoiceNumber = true };
        // The header belongs to this one command, so the query below has to add it again.
        set.AddBearerAuthorizationHeader(login.APIKey);
        // SetInvoices streams one result per invoice sent; SingleAsync also fails if any other
        // count comes back.
        var saved = await invoices.SetInvoices(set).SingleAsync();

        // The invoice is looked up by the internal number the server gave it on saving.
        var get = new GetInvoiceQuery
        {
            Url = url,
            Year = 2026,
            BusinessPremiseId = "PP1",
            ElectronicDeviceId = "BLG1",
            InternalInvoiceNumber = saved.InternalInvoiceNumber,
        };
        get.AddBearerAuthorizationHeader(login.APIKey);
        var found = await invoices.GetInvoice(get);
        Assert.NotNull(found);
        // Both numbers are 1 because the server, new for this test, holds no other invoice.
        Assert.Equal("1", found.InternalInvoiceNumber);
        Assert.Equal(1, found.InvoiceNumber);
    }

    [Fact]
    public async Task Delivery_note_from_GetDeliveryNote_takes_the_original_VAT_rate_valid_at_its_date()
    {
        // RatesFrom2025 answers the VAT lookup, so the expected rate depends only on the note's
        // date.
        var notes = new DeliveryNoteRemoteService(services.GetRequiredService<IMapper>(), new GrpcChannelProvider(), new VersionService(), new RatesFrom2025());
        // Only the rate ID "S" and a base of 100 are sent; the test expects the rate and the
        // amount to be filled in when the note is read back.
        var note = new DeliveryNoteDto { Year = 2024, DeliveryNoteDate = new DateTime(2024, 5, 10), Items = [new() { OriginalVATRateId = "S", BaseValueWithoutVAT = 100 }] };
        var saved = await notes.SetDeliveryNotes(new SetDeliveryNoteCommand { Url = url, DeliveryNotes = [note], RequestDeliveryNoteNumber = true }).SingleAsync();

        // The note is fetched by the backend number that SetDeliveryNotes returned; this call adds
        // no bearer header.
        var found = await notes.GetDeliveryNote(new GetDeliveryNoteQuery { Url = url, DocumentNumber = saved.DeliveryNoteBackendNumber!, DocumentYear = 2024 });

        // The note's 2024 date falls before the provider's 2025 cut-off, so the rate is 22 and not
        // 23. A base of 100 at 22 % makes the amount 22.
        Assert.Equal(22m, found!.Items.Single().OriginalVATRate);
        Assert.Equal(22m, found.Items.Single().OriginalVATAmount);
    }

    /// <summary>VAT S: 22 % until 2025, 23 % from then on.</summary>
    private sealed class RatesFrom2025 : IVATRateProvider
    {
        /// <summary>
        /// Answers 22 for dates before the cut-off and 23 on or after it, and echoes the ID back.
        /// </summary>
        public Task<VatItemRateDto?> GetVATRate(string Id, DateTime Date)
            => Task.FromResult<VatItemRateDto?>(new() { VatItemId = Id, Rate = Date < new DateTime(2025, 1, 1) ? 22m : 23m });

        /// <summary>
        /// This path does not use the list of all rates, so any call to it fails the test.
        /// </summary>
        public Task<List<VatItemRateDto>> GetVATRates() => throw new NotSupportedException();
    }
}
