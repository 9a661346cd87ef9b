/*
 * Exercises PosDeviceConfigurationService through its application interface, with an in-memory
 * store in place of the file-backed one. Adding a device writes a model into the store, and a
 * second add of the same device is refused. Reads through GetDevice, GetDeviceConfigList and
 * GetConfiguration map the stored model back to DTOs with the AutoMapper profiles of the service's
 * assembly. With an empty store the reads give null or an empty list.
 */
using AutoMapper;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Presentation.Client.Services;
using Store = miteRen.Device.Common.Interfaces.IPosDeviceConfigurationService;
using IConfigurationService = miteRen.Core.Application.Client.Services.IPosDeviceConfigurationService;

namespace Presentation.Tests;

public class PosDeviceConfigurationServiceTests
{
    /// <summary>The configuration kept in memory, as the program-data file would keep it.</summary>
    private sealed class MemoryStore : Store
    {
        public PosDeviceConfiguration? Config;
        /// <summary>
        /// Returns null until SetConfiguration has run; HasConfiguration reports that case.
        /// </summary>
        public PosDeviceConfiguration GetConfiguration() => Config!;
        public void SetConfiguration(PosDeviceConfiguration config) => Config = config;
        public string GetClientId() => "";
        public void SetClientId(string clientId) { }
        public bool HasConfiguration() => Config != null;
        public bool HasClientId() => false;
    }

    private static (IConfigurationService, MemoryStore) Service()
    {
        var store = new MemoryStore();
        var mapper = new MapperConfiguration(cfg => cfg.AddMaps(typeof(PosDeviceConfigurationService).Assembly)).CreateMapper();
        // Only the mapper and the store are supplied. The other dependencies are null, so the
        // paths these tests take must not touch them.
        return (new PosDeviceConfigurationService(null!, null!, mapper, store), store);
    }

    [Fact]
    public async Task AddedDevice_IsStoredAsModel_AndReadBackAsDtoThroughTheInterface()
    {
        var (service, store) = Service();
        var item = new PosDeviceConfigurationItemDto { CompanyID = "C", BusinessPremiseID = "P", ElectronicDeviceID = "E", Url = "https://127.0.0.1:5001", ServerId = "S1" };

        Assert.True(await service.AddPosDeviceConfig(new AddPosDeviceConfigCommand { ItemToAdd = item }));
        Assert.False(await service.AddPosDeviceConfig(new AddPosDeviceConfigCommand { ItemToAdd = item }));   // same device twice

        var stored = Assert.Single(store.Config!.RegisteredItems);
        // The URL of the added item also becomes the configuration's LastUrl.
        Assert.Equal(("S1", "https://127.0.0.1:5001"), (stored.ServerId, store.Config.LastUrl));
        var device = await service.GetDevice(new GetDeviceQuery { CompanyID = "C", BusinessPremiseID = "P", ElectronicDeviceID = "E" });
        // The device Id joins the company, premise and device IDs with underscores, as "C_P_E"
        // shows.
        Assert.Equal(("C_P_E", "S1"), (device.Id, device.ServerId));
        Assert.Equal("S1", Assert.Single(await service.GetDeviceConfigList(new GetDeviceConfigListQuery())).ServerId);
        Assert.Equal("https://127.0.0.1:5001", (await service.GetConfiguration(new GetConfigurationsQuery())).LastUrl);
    }

    [Fact]
    public async Task NoConfiguration_GivesNoDevice()
    {
        var (service, _) = Service();

        Assert.Null(await service.GetFirstDevice(new GetFirstDeviceQuery()));
        Assert.Empty(await service.GetDeviceConfigList(new GetDeviceConfigListQuery()));
    }
}
