/*
 * Checks how the price list service picks prices from the code tables. SeededService writes a
 * regular list R and a special offer list S, with items A and B on both, an expired special price
 * for B and a customer discount group. It then builds the service with a company provider naming R
 * and S and calls ReloadData once. GetPrices results are keyed by item code and forced price list,
 * with an empty string when no list is forced.
 */
using System.Reflection;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.CodeTableMigrations;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Mapping;
using miteRen.Infrastructure.Client.Services;
using miteRen.Infrastructure.Client.Services.Item;

namespace Infrastructure.Tests;

public class PricelistTests
{
    /// <summary>Company whose regular list is "R" and special offer list is "S".</summary>
    public class Company : DispatchProxy
    {
        /// <summary>
        /// Any call on the proxy, whatever the method, gets the same completed task with company
        /// info naming R and S.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
            => Task.FromResult(new CompanyInfoDto { RegularPriceList = "R", SpecialOfferPriceList = "S" });

        public static ICompanyInfoProvider Create() => DispatchProxy.Create<ICompanyInfoProvider, Company>();
    }

    private static async Task<PricelistService> SeededService(TestDatabase db)
    {
        var options = new DbContextOptionsBuilder<CodeTableDbContext>()
            .UseSqlite($"Data Source={db.Paths.GetCodeTableDbFilePath()};Pooling=false").Options;
        await using (var codeTable = new CodeTableDbContext(options))
        {
            await codeTable.Database.EnsureCreatedAsync();
            codeTable.PriceList!.AddRange(
                new PriceList { Id = "R", Name = "Regular" },
                new PriceList { Id = "S", Name = "Special offer" });
            // A costs 10 with 5% off on R and 8 on S. B costs 20 on R and 15 on S, but that S row
            // ended yesterday.
            codeTable.PriceListItem!.AddRange(
                new PriceListItem { Id = "1", PriceListId = "R", ItemCode = "A", SellingPrice = 10m, DiscountPercent = 5m },
                new PriceListItem { Id = "2", PriceListId = "S", ItemCode = "A", SellingPrice = 8m },
                new PriceListItem { Id = "3", PriceListId = "R", ItemCode = "B", SellingPrice = 20m },
                new PriceListItem { Id = "4", PriceListId = "S", ItemCode = "B", SellingPrice = 15m, EndDate = DateTime.Today.AddDays(-1) });
            // A special offer on item A for customers 00005 to 00009 only.
            codeTable.DiscountGroup!.Add(new DiscountGroup { Id = "G", Name = "Customer offer", SpecialOffer = true, PriceSegmentId = "S" });
            codeTable.Discount!.Add(new Discount { Id = "D", GroupId = "G", ItemFrom = "A", ItemTo = "A", LegalPersonFrom = "00005", LegalPersonTo = "00009", DiscountPercent = 30m });
            await codeTable.SaveChangesAsync();
        }
        await new MainDbMigrator(db.Factory).Migrate();

        var mapper = new MapperConfiguration(c => c.AddProfile<PricelistProfile>()).CreateMapper();
        var service = new PricelistService(db.Factory, mapper, Company.Create(), null!, null!);
        // ReloadData is called after the rows are saved and the main database is migrated, so the
        // service works on the seeded rows.
        await service.ReloadData();
        return service;
    }

    [Fact]
    public async Task SpecialOfferGivesTheSellingPrice_RegularListTheListPriceAndDiscount_ExpiredRowsAreSkipped()
    {
        using var db = new TestDatabase();
        var service = await SeededService(db);

        var prices = service.GetPrices(new GetPriceInfoQuery
        {
            Items = [new ItemInfo { ItemCode = "A" }, new ItemInfo { ItemCode = "B" }]
        });

        // For A, the special offer price 8 is the selling price. The regular row supplies the list
        // price 10 and the 5% discount, and the two list names become the descriptions.
        var a = prices[("A", "")];
        Assert.Equal(8m, a.SellingPrice);
        Assert.Equal(10m, a.PricelistSellingPrice);
        Assert.Equal(5m, a.Discount);
        Assert.True(a.HasDiscount);
        Assert.Equal("Special offer", a.Description);
        Assert.Equal("Regular", a.DiscountDescription);

        var b = prices[("B", "")];
        // B's special row has expired, so B falls back to the regular 20 with no discount.
        Assert.Equal(20m, b.SellingPrice);
        Assert.False(b.HasDiscount);
    }

    [Fact]
    public async Task ForcedPricelistOfAnItemComesBeforeTheOrder()
    {
        using var db = new TestDatabase();
        var service = await SeededService(db);

        var prices = service.GetPrices(new GetPriceInfoQuery
        {
            Items = [new ItemInfo { ItemCode = "A", ForcedPriceList = "R" }]
        });

        // With R forced, the result is keyed by (A, R) and R's price 10 is used, even though S is
        // cheaper.
        var a = prices[("A", "R")];
        Assert.Equal(10m, a.SellingPrice);
        Assert.Equal(10m, a.PricelistSellingPrice);
        Assert.Equal(5m, a.Discount);
    }

    [Fact]
    public async Task SpecialOfferForARangeOfCustomersIsGivenOnlyToThem()
    {
        using var db = new TestDatabase();
        var service = await SeededService(db);

        // The customer ids are given without the leading zeros of the range bounds 00005 and
        // 00009; the test expects 7 to fall inside and 12 outside.
        var inside = service.GetSpecialOfferDiscount(new GetSpecialOfferDiscountQuery { Items = [new ItemInfo { ItemCode = "A" }], LegalPersonId = "7" });
        var outside = service.GetSpecialOfferDiscount(new GetSpecialOfferDiscountQuery { Items = [new ItemInfo { ItemCode = "A" }], LegalPersonId = "12" });

        Assert.Equal(30m, Assert.Single(inside).Discount);
        Assert.Empty(outside);
    }
}
