/*
 * Voucher operations driven by query and command objects. Reads return item lists or voucher DTOs,
 * while sell, use, refund and sync each return a bool, and every method accepts an optional
 * cancellation token.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Vouchers.Commands;

namespace miteRen.Core.Application.Client.Services;

public interface IVoucherService
{
    Task<List<ItemDto>> GetVouchers(GetVoucherListQuery query, CancellationToken cancellationToken = default);
    /// <summary>
    /// Serials come back as an IAsyncEnumerable, so callers iterate with await foreach instead of
    /// receiving one list.
    /// </summary>
    IAsyncEnumerable<VoucherDto> GetVoucherSerials(GetVoucherSerialListQuery query, CancellationToken cancellationToken = default);
    Task<VoucherDto> GetVoucher(GetVoucherSerialQuery query, CancellationToken cancellationToken = default);
    Task<bool> SellVoucher(SetVoucherSoldCommand query, CancellationToken cancellationToken = default);
    Task<bool> UseVoucher(SetVoucherUsedCommand command, CancellationToken cancellationToken = default);
    Task<bool> RefundVoucher(VoucherRefundCommand query, CancellationToken cancellationToken = default);
    Task<bool> SynchronizeVouchers(VoucherSyncCommand query, CancellationToken cancellationToken = default);
}
