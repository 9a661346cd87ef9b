/*
 * Runs the licence command end to end against a back-end server started in this process, with the
 * device configuration held in a local variable behind a fake store. The test expects a refused
 * licence to come back as a failed result that leaves no check date and no blocked date on the
 * device. The server's certificate files are copied into a fresh temporary folder before it is
 * built. Its URL is read from the bound address only after StartAsync, because the port is not
 * known until then.
 */
extern alias backend;
using AutoMapper;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Interfaces;
using miteRen.Common.Models.PosDeviceConfiguration;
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

public class LicenseDateTests
{
    [Fact]
    public async Task The_back_end_refuses_the_licence_and_the_device_keeps_no_licence_date()
    {
        // The back-end stand-in, serving the certificate this test process trusts (see StandInTrust).
        var data = Directory.CreateTempSubdirectory().FullName;
        foreach (var file in new[] { "backend.pfx", "backend.crt" })
            File.Copy(Path.Combine(StandInTrust.Directory, file), Path.Combine(data, file));
        // Port 0 lets the operating system choose a free port, so parallel runs do not collide on
        // a fixed one.
        await using var backEnd = BackendServer.Build(data, port: 0);
        await backEnd.StartAsync();
        var url = $"https://localhost:{new Uri(backEnd.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First()).Port}";

        // The program's licence path: the command's handler, 008's configuration service and 014's auth client, registered as
        // MauiProgram registers them; the device configuration (a program-data file in the program) is kept in memory.
        var configuration = new PosDeviceConfiguration { RegisteredItems = [new() { CompanyID = "C1", BusinessPremiseID = "PP1", ElectronicDeviceID = "BLG1", Url = url }] };
        // GetConfiguration always returns the current variable and SetConfiguration replaces it,
        // so the assertions read whatever configuration the handler saved last.
        var store = Fake<Store>.With(new()
        {
            ["GetConfiguration"] = _ => configuration,
            ["SetConfiguration"] = a => configuration = (PosDeviceConfiguration)a[0]!,
        });
        var mediator = Mediator.Create(s => s.AddAutoMapperConfigurations().AddSingleton<GrpcChannelProvider>()
            .AddScoped<IVersionService, VersionService>().AddScoped<IAuthClientService, AuthClientService>()
            .AddScoped<IPosDeviceConfigurationService>(p => new PosDeviceConfigurationService(p.GetRequiredService<IServiceScopeFactory>(), null!, p.GetRequiredService<IMapper>(), store)));

        // The identifiers match the single registered device, so the handler works on that entry
        // and no other.
        var set = await mediator.Send(new SetLicenseDateCommand { Url = url, CompanyID = "C1", BusinessPremiseID = "PP1", ElectronicDeviceID = "BLG1" });

        Assert.False(set.Succeeded);
        Assert.Contains("The licence is refused.", set.ErrorLines);
        // Assert.Single also fails if the handler added a second device instead of updating the
        // one that is there.
        var device = Assert.Single(configuration.RegisteredItems);
        Assert.Null(device.LicenseCheckDate);
        Assert.Empty(device.LicenseBlockedDate);
        Directory.Delete(data, true);
    }
}
