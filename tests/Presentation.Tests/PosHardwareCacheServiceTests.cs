/*
 * Checks that PosHardwareCacheService reads hardware from a migrated test database and sorts the
 * rows by device type into printers, terminals and barcode readers. It also checks that terminals
 * whose provider flag is off in the common parameters are left out. Parameters is a DispatchProxy
 * that answers only the CommonParameters getter, so every lookup of those flags sees the same
 * fixed values.
 */
using System.Reflection;
using AutoMapper;
using Infrastructure.Tests;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Enums;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services;
using miteRen.Presentation.Client.Services;

namespace Presentation.Tests;

public class PosHardwareCacheServiceTests
{
    /// <summary>Parameters with the Bankart terminal not licensed and Monri licensed.</summary>
    public class Parameters : DispatchProxy
    {
        /// <summary>
        /// DispatchProxy routes every interface member here, and property getters arrive as get_
        /// methods. Anything other than CommonParameters returns null.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
            => targetMethod!.Name == "get_CommonParameters" ? new CommonParamModel { BankartEnabled = false, MonriEnabled = true } : null;
    }

    [Fact]
    public async Task StoredHardware_IsSortedByKind_AndUnlicensedTerminalsAreLeftOut()
    {
        using var db = new TestDatabase();
        // The schema must exist before the hardware rows are added.
        await new MainDbMigrator(db.Factory).Migrate();
        await using (var context = await ((IPosDbContextFactory)db.Factory).CreateDbContextAsync())
        {
            context.PosHardware.AddRange(
                new PosHardware { Id = "P", DeviceName = "Receipt", DeviceType = (int)PosDeviceType.Printer, DeviceInterface = (int)PosDeviceInterface.Network },
                new PosHardware { Id = "B", DeviceName = "Bankart", DeviceType = (int)PosDeviceType.POSTerminal, DeviceInterface = (int)PosDeviceInterface.Network, TypeId = "Bankart" },
                new PosHardware { Id = "M", DeviceName = "Monri", DeviceType = (int)PosDeviceType.POSTerminal, DeviceInterface = (int)PosDeviceInterface.Network, TypeId = "Monri" });
            await context.SaveChangesAsync();
        }
        var mapper = new MapperConfiguration(cfg => cfg.AddMaps(typeof(PosHardwareCacheService).Assembly)).CreateMapper();
        var service = new PosHardwareCacheService(null!, mapper, db.Factory, DispatchProxy.Create<ICommonParametersLoader, Parameters>(), []);

        Assert.Equal("P", Assert.Single(await service.GetPosPrinters()).Id);
        // Only terminal M remains of the two, matching BankartEnabled false and MonriEnabled true.
        Assert.Equal("M", Assert.Single(await service.GetPosTerminals()).Id);
        Assert.Empty(await service.GetBarCodeReaders());
    }
}
