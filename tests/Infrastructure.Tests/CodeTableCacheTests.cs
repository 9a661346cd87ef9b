using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Infrastructure.Client.Services;

namespace Infrastructure.Tests;

public class CodeTableCacheTests
{
    private static async IAsyncEnumerable<PriceSegmentDto> Segments(bool fail)
    {
        await Task.Yield();
        if (fail)
            throw new InvalidOperationException("database is locked");
        yield return new PriceSegmentDto { Id = "1", Name = "Retail" };
        yield return new PriceSegmentDto { Id = "2", Name = "Wholesale" };
    }

    /// <summary>A refresh while a caller goes through the price segments leaves that caller's list alone, and a
    /// refresh whose query fails keeps the segments loaded before.</summary>
    [Fact]
    public async Task ARefreshKeepsThePriceSegmentsCallersHoldAndThoseLoadedBeforeAFailure()
    {
        var fail = false;
        var cache = new CodeTableCacheService(
            Empty.Of<IMediator>((m, a) => a![0] is GetPriceSegmentsQuery ? Task.FromResult(Segments(fail)) : null),
            Empty.Of<IPosParameterService>());

        foreach (var segment in cache.PriceSegments)
            await cache.RefreshAllAsync();

        fail = true;
        await Assert.ThrowsAsync<InvalidOperationException>(cache.RefreshAllAsync);
        Assert.Equal(["1", "2"], cache.PriceSegments.Select(s => s.Id));
    }

    /// <summary>A warm-up whose table fails to load ends without that error; the table loads on its first use.</summary>
    [Fact]
    public async Task AWarmUpEndsWithoutTheErrorOfATableThatFailsToLoad()
    {
        var cache = new CodeTableCacheService(
            Empty.Of<IMediator>((m, a) => a![0] is GetCountriesQuery
                ? Task.FromException<Result<List<CountryDto>>>(new InvalidOperationException("database is locked")) : null),
            Empty.Of<IPosParameterService>());

        Assert.Null(await Record.ExceptionAsync(cache.WarmUpAsync));
    }
}
