/*
 * Looks up one cashier by query, or streams many as an async sequence so callers can process
 * cashiers as they arrive.
 */
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Common.DTOs.Cashier;

namespace miteRen.Core.Application.Client.Services;

public interface ICashierService
{
    Task<CashierDto> GetCashier(GetCashierQuery query, CancellationToken cancellationToken = default);
    IAsyncEnumerable<CashierDto> GetItems(GetCashiersQuery query, CancellationToken cancellationToken = default);
}
