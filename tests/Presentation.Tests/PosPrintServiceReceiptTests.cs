/*
 * Runs PosPrintService along the ESC/POS network printing path, with a local TCP listener as the
 * printer. The first test builds SQLite main and code-table databases in a fresh temp folder,
 * seeds the cashier the default data names and migrates. It then points the service at the
 * listener and checks the bytes captured there. The second leaves the database unmigrated, so
 * building each receipt throws, and checks that two receipts in a row both fail with
 * UserFriendlyException within the timeout. NewService fills the dependencies these tests reach
 * and passes null or empty proxies for the rest.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using miteRen.Common.Localization.Shared.Services;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Services;
using miteRen.Device.Windows;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services;
using miteRen.Presentation.Client.Services;

namespace Presentation.Tests;

/// <summary>An invoice receipt goes through PrintESCReport to an ESC/POS network printer.</summary>
public class PosPrintServiceReceiptTests
{
    [Fact]
    public async Task Invoice_receipt_reaches_the_network_printer_as_esc_pos_bytes()
    {
        // A GUID-named folder for each test keeps databases apart between runs.
        var root = Path.Combine(Path.GetTempPath(), "prt-" + Guid.NewGuid().ToString("N"));
        var paths = new TempPaths(root);
        paths.EnsureAppDataStoragePath();
        // Pooling=false makes SQLite close the file once each connection is disposed, rather than
        // keep it open in a pool.
        var options = new DbContextOptionsBuilder<PosDbContext>()
            .UseSqlite($"Data Source={paths.GetMainDBFilePath()};Pooling=false", m => m.MigrationsAssembly(typeof(PosDbContext).Assembly.FullName))
            .Options;
        var factory = new PosDbContextFactory(options, paths);

        // Port 0 asks the OS for a free port, which is read back from LocalEndpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // Connect() probes with an empty connection; the receipt comes on the next one.
        var received = Task.Run(async () =>
        {
            while (true)
            {
                using var client = await listener.AcceptTcpClientAsync();
                using var ms = new MemoryStream();
                // CopyToAsync returns only when the client closes its side, so each connection is
                // collected whole.
                await client.GetStream().CopyToAsync(ms);
                if (ms.Length > 0) return ms.ToArray();
            }
        });

        var service = NewService(factory);

        // The receipt reads the cashier named by this data's CashierId, so the code-table row
        // below must carry that id.
        var data = service.GetDefaultData();
        var codeTableOptions = new DbContextOptionsBuilder<miteRen.CodeTableMigrations.CodeTableDbContext>()
            .UseSqlite($"Data Source={paths.GetCodeTableDbFilePath()};Pooling=false").Options;
        await using (var codeTable = new miteRen.CodeTableMigrations.CodeTableDbContext(codeTableOptions))
        {
            // EnsureCreated builds the code-table schema straight from the model, without
            // migrations.
            await codeTable.Database.EnsureCreatedAsync();
            codeTable.Cashiers!.Add(new miteRen.Core.Domain.Client.Entities.Cashier { Id = data.CashierId, Name = "Blagajnik Test" });
            await codeTable.SaveChangesAsync();
        }
        await new MainDbMigrator(factory).Migrate();
        data.Payments = [];

        Assert.True(service.SetPrinter(new PosHardwareDto
        {
            DeviceInterface = miteRen.Device.Common.Enums.PosDeviceInterface.Network,
            IP = "127.0.0.1",
            Port = port,
            Settings = JsonSerializer.Serialize(new miteRen.Device.Common.Model.PosHardwarePrinterSettings { LineCharCount = 48 }),
        }));

        var failed = false;
        // The first callback runs on success and the second on failure; failed stays false only if
        // the failure path never ran.
        await service.PrintESCReport(new PosReportModel { ReportLineCharCount = 48 }, data, () => Task.CompletedTask,
            () => { failed = true; return Task.CompletedTask; }, addCopy: false, waitForPrint: true);

        Assert.False(failed);
        // The ten-second bound turns a receipt that never arrives into a TimeoutException instead
        // of a hung test.
        var bytes = await received.WaitAsync(TimeSpan.FromSeconds(10));
        listener.Stop();
        // The receipt must begin with the three bytes 1B 61 00 before any text.
        Assert.Equal(new byte[] { 0x1B, 0x61, 0x00 }, bytes[..3]);
        var text = Encoding.Latin1.GetString(bytes);
        // The document number and customer name are expected from the default data.
        Assert.Contains("001-001-1", text);
        Assert.Contains("Testni kupec", text);
    }

    [Fact]
    public async Task A_receipt_that_fails_while_it_is_built_does_not_hold_up_the_next_one()
    {
        var paths = new TempPaths(Path.Combine(Path.GetTempPath(), "prt-" + Guid.NewGuid().ToString("N")));
        paths.EnsureAppDataStoragePath();
        // No database is in place yet, so the receipt's cashier can't be read and each receipt fails while it is built.
        var options = new DbContextOptionsBuilder<PosDbContext>().UseSqlite($"Data Source={paths.GetMainDBFilePath()};Pooling=false").Options;
        var service = NewService(new PosDbContextFactory(options, paths));
        Assert.True(service.SetPrinter(new PosHardwareDto { DeviceInterface = miteRen.Device.Common.Enums.PosDeviceInterface.Network, IP = "127.0.0.1", Port = 9, Settings = "{}" }));

        // Two runs in a row: if the first failure left the printer held, the second call would not
        // finish, and WaitAsync would throw TimeoutException instead of the expected exception.
        for (var i = 0; i < 2; i++)
            await Assert.ThrowsAsync<miteRen.Common.UserFriendlyException>(() => service.PrintESCReport(new PosReportModel { ReportLineCharCount = 48 },
                service.GetDefaultData(), () => Task.CompletedTask, () => Task.CompletedTask, addCopy: false, waitForPrint: true).WaitAsync(TimeSpan.FromSeconds(10)));
    }

    private static PosPrintService NewService(PosDbContextFactory factory)
    {
        var mapper = new MapperConfiguration(c => c.AddMaps(typeof(PosPrintService).Assembly)).CreateMapper();
        // The localizer factory gets its own memory cache, so lookups share no state with other
        // tests.
        return new PosPrintService(new CommandEmitterProvider(), new EscPosPrinterProviderWindows(), mapper, factory,
            null!, Empty.Of<miteRen.Core.Application.Client.Services.IPosAppContext>(), null!,
            Empty.Of<miteRen.Core.Application.Client.Services.IPosPrintCopyProxy>(),
            Empty.Of<miteRen.Core.Application.Client.Services.IParameterService>(),
            Empty.Of<miteRen.Common.Interfaces.ICommonParametersLoader>(),
            new JsonStringLocalizerFactory(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()))),
            null!, null!, null!, null!, null!);
    }
}
