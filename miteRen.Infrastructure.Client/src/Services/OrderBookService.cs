/*
 * Reads every order book through a freshly created database context and maps the rows to DTOs. It
 * returns them in a success result whenever no exception is thrown.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services;
public class OrderBookService(IPosDbContextFactory dbFactory, IMapper mapper) : IOrderBookService
{
    public IPosDbContextFactory DbFactory { get; } = dbFactory;
    public IMapper Mapper { get; } = mapper;

    public async Task<Result<List<OrderBookDto>>> GetOrderBooks(GetOrderBooksQuery query, CancellationToken cancellationToken = default)
    {
        await using var posDbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
        // ToList loads the whole table synchronously, without filtering by the query and without
        // the cancellation token.
        var resp = Mapper.Map<List<OrderBookDto>>(posDbContext.OrderBooks.ToList());
        return Result<List<OrderBookDto>>.Success(resp);
    }
}
