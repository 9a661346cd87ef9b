/*
 * Contract that fetches the order books matching a query and returns the list wrapped in a Result.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;

namespace miteRen.Core.Application.Client.Services;

public interface IOrderBookService
{
    Task<Result<List<OrderBookDto>>> GetOrderBooks(GetOrderBooksQuery query, CancellationToken cancellationToken = default);
}
