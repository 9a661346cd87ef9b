/*
 * Seeds the code table database with two voucher items and one plain item, migrates the main
 * database, and checks that VoucherService lists only the items whose VoucherType is not zero. The
 * code table context is written and disposed before the migrator runs and before the service
 * reads.
 */
using AutoMapper;
using Infrastructure.Tests;
using Microsoft.EntityFrameworkCore;
using miteRen.CodeTableMigrations;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Services;

namespace Infrastructure.Tests;

public class VoucherListTests
{
    [Fact]
    public async Task GetVouchers_ListsOnlyStoredItemsWithAVoucherType()
    {
        using var db = new TestDatabase();
        var options = new DbContextOptionsBuilder<CodeTableDbContext>()
            .UseSqlite($"Data Source={db.Paths.GetCodeTableDbFilePath()};Pooling=false").Options;
        await using (var codeTable = new CodeTableDbContext(options))
        {
            await codeTable.Database.EnsureCreatedAsync();
            codeTable.Items!.AddRange(
                new Item { Id = "V1", Name = "Gift 20", VoucherType = 1 },
                new Item { Id = "V2", Name = "Gift 50", VoucherType = 2 },
                new Item { Id = "B1", Name = "Bread", VoucherType = 0 });
            await codeTable.SaveChangesAsync();
        }
        // This runs after the code table context is closed, so the seeded rows are already saved
        // when the main database is built.
        await new MainDbMigrator(db.Factory).Migrate();
        var mapper = new MapperConfiguration(cfg => cfg.AddMaps(typeof(VoucherService).Assembly)).CreateMapper();
        var service = new VoucherService(db.Factory, mapper, null!, null!, null!);

        var vouchers = await service.GetVouchers(new GetVoucherListQuery());

        // Order() makes the check independent of the order in which the service returns vouchers.
        Assert.Equal(["V1", "V2"], vouchers.Select(v => v.Id).Order());
    }
}
