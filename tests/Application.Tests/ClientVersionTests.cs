/*
 * Starts a real back end on a temporary data folder and a free port, then sends a
 * set-client-version command through a mediator built from the client's version and auth services,
 * with fakes for the invoice service and the device configuration store. The command is expected
 * to succeed while its data comes back false, for a client id given as not registered.
 */
extern alias backend;
using AutoMapper;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Interfaces;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Core.Application.Client.Features.Invoice.DTOs;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.Infrastructure.Client.Services;
using miteRen.Presentation.Client.Extensions;
using miteRen.Presentation.Client.Services;
using StandIns;
using BackendServer = backend::Backend.BackendServer;
using Store = miteRen.Device.Common.Interfaces.IPosDeviceConfigurationService;

namespace Application.Tests;

public class ClientVersionTests
{
    [Fact]
    public async Task The_back_end_does_not_know_the_client_and_the_version_is_reported_not_set()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        foreach (var file in new[] { "backend.pfx", "backend.crt" })
            File.Copy(Path.Combine(StandInTrust.Directory, file), Path.Combine(data, file));
        // Port 0 lets the operating system pick a free port, and the address read below gives back
        // the one chosen.
        await using var backEnd = BackendServer.Build(data, port: 0);
        await backEnd.StartAsync();
        var url = $"https://localhost:{new Uri(backEnd.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First()).Port}";

        // The handler, 008's configuration service and 014's auth client, as MauiProgram registers them.
        var mediator = Mediator.Create(s => s.AddAutoMapperConfigurations().AddSingleton<GrpcChannelProvider>()
            .AddScoped<IVersionService, VersionService>().AddScoped<IAuthClientService, AuthClientService>()
            .AddScoped(_ => Fake<IInvoiceService>.With(new() { ["GetInvoiceNumber"] = _ => Task.FromResult<InvoiceNumberDto?>(new() { CurrentInvoiceNumber = 3 }) }))
            .AddScoped<IPosDeviceConfigurationService>(p => new PosDeviceConfigurationService(p.GetRequiredService<IServiceScopeFactory>(), null!, p.GetRequiredService<IMapper>(),
                Fake<Store>.With(new() { ["GetConfiguration"] = _ => new PosDeviceConfiguration() }))));

        var set = await mediator.Send(new SetClientVersionCommand { Url = url, Version = "1.0.0", ClientId = "not-registered", BusinessPremiseID = "PP1", ElectronicDeviceID = "BLG1" });

        // Succeeded true with Data false tells a handled answer apart from a failed call.
        Assert.True(set.Succeeded);
        Assert.False(set.Data);
        Directory.Delete(data, true);
    }
}
