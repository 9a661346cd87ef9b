/*
 * Builds one main database per fixture instance, each in its own temporary folder, and migrates it
 * with MainDbMigrator. It gives the test classes that share the fixture a PosDbContextFactory and
 * an InvoiceService, wired with the program's mapper and a real InvoiceCalculationService.
 * Parameters answers ICommonParametersLoader calls through a DispatchProxy, so the calculation
 * gets two price decimals without loading any settings.
 */
using System.Reflection;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.Interfaces;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services;
using miteRen.Infrastructure.Client.Services.Invoice;

namespace Invoice.Tests;

/// <summary>
/// A new main database in a temporary folder, migrated by the program's migrator, and the
/// InvoiceService on it with the program's mapping profiles and line calculation.
/// </summary>
public sealed class InvoiceDatabase : IAsyncLifetime
{
    /// <summary>
    /// A fresh GUID per instance keeps separate fixtures from sharing a database file.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "invtest-" + Guid.NewGuid().ToString("N"));

    public PosDbContextFactory Factory { get; private set; } = null!;
    public InvoiceService Service { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        var paths = new TempPaths(root);
        paths.EnsureAppDataStoragePath();
        // With Pooling=false, no connection stays open on the SQLite file once a context closes,
        // so DisposeAsync can delete the folder.
        var options = new DbContextOptionsBuilder<PosDbContext>()
            .UseSqlite($"Data Source={paths.GetMainDBFilePath()};Pooling=false",
                m => m.MigrationsAssembly(typeof(PosDbContext).Assembly.FullName))
            .Options;
        Factory = new PosDbContextFactory(options, paths);
        await new MainDbMigrator(Factory).Migrate();

        var mapper = new MapperConfiguration(cfg => cfg.AddMaps(typeof(InvoiceService).Assembly)).CreateMapper();
        // The last constructor argument is null here. SyncEorZoiTests passes a mediator in that
        // position.
        Service = new InvoiceService(Factory, mapper, new InvoiceCalculationService(Parameters.Create()), null!);
    }

    public Task DisposeAsync()
    {
        // An IOException is swallowed, which leaves the folder behind rather than failing the test
        // run.
        try { Directory.Delete(root, true); } catch (IOException) { }
        return Task.CompletedTask;
    }

    /// <summary>Parameters with two price decimals; every other setting at its default.</summary>
    public class Parameters : DispatchProxy
    {
        /// <summary>
        /// Every other property or method returns the default of its value type (0 or false), and
        /// null for reference types and void.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
            => targetMethod!.Name == "get_PriceNumberOfDecimals" ? 2
             : targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;

        public static ICommonParametersLoader Create() => DispatchProxy.Create<ICommonParametersLoader, Parameters>();
    }
}
