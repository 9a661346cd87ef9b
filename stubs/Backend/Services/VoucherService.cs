// Stand-in for the back end's vouchers (VoucherRpc): a voucher is issued in the seed, then sold,
// used or refunded once each, as the client reports it.
using Google.Protobuf;
using Grpc.Core;
using miteRen.gRPC.Protos;

namespace Backend.Services;

/// <summary>
/// Vouchers are kept as JSON strings in the store. Each change re-reads the first matching voucher
/// inside store.Change, applies the change only if the voucher's state allows it and writes it
/// back, and otherwise reports false. A sale needs no sale date, while use and refund need a sale
/// and no use; a refund clears the sale date. An empty item code matches any item.
/// </summary>
public sealed class VoucherService(Store store) : VoucherRpc.VoucherRpcBase
{
    public override Task<Voucher> GetVoucher(VoucherRequest request, ServerCallContext context)
        => Task.FromResult(Find(request.Serial, request.ItemCode)
            ?? throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, "Voucher not found.")));

    public override async Task GetVouchers(VoucherRequest request, IServerStreamWriter<Voucher> responseStream, ServerCallContext context)
    {
        foreach (var voucher in All().Where(v => (request.Serial.Length == 0 || v.Serial.Contains(request.Serial, StringComparison.OrdinalIgnoreCase))
            && (request.ItemCode.Length == 0 || v.ItemCode == request.ItemCode)))
            await responseStream.WriteAsync(voucher);
    }

    public override Task<VoucherResponse> SellVoucher(SellUseVoucherRequest request, ServerCallContext context)
        => Change(request.Serial, request.ItemCode, v => v.SaleDateTime == null, v => v.SaleDateTime = request.DateTime);

    public override Task<VoucherResponse> UseVoucher(SellUseVoucherRequest request, ServerCallContext context)
        => Change(request.Serial, request.ItemCode, v => v.SaleDateTime != null && v.UsageDateTime == null, v => v.UsageDateTime = request.DateTime);

    public override Task<VoucherResponse> RefundVoucher(VoucherRequest request, ServerCallContext context)
        => Change(request.Serial, request.ItemCode, v => v.SaleDateTime != null && v.UsageDateTime == null, v => v.SaleDateTime = null);

    /// <summary>Records the sales the device made while it could not reach the back end.</summary>
    public override async Task<VoucherResponse> SynchronizeVoucher(SynchronizeVouchersRequest request, ServerCallContext context)
    {
        var all = true;
        foreach (var sale in request.Vouchers)
            all &= (await Change(sale.Serial, sale.ItemCode, v => v.SaleDateTime == null, v => v.SaleDateTime = sale.DateTime)).IsSuccessful;
        return new VoucherResponse { IsSuccessful = all };
    }

    private List<Voucher> All() => store.Read(d => d.Vouchers!.Select(Voucher.Parser.ParseJson).ToList());

    private Voucher? Find(string serial, string itemCode) => All().FirstOrDefault(v => v.Serial == serial && (itemCode.Length == 0 || v.ItemCode == itemCode));

    private Task<VoucherResponse> Change(string serial, string itemCode, Func<Voucher, bool> allowed, Action<Voucher> change)
        => Task.FromResult(new VoucherResponse
        {
            IsSuccessful = store.Change(d =>
            {
                var index = d.Vouchers!.FindIndex(v => Voucher.Parser.ParseJson(v) is var x && x.Serial == serial && (itemCode.Length == 0 || x.ItemCode == itemCode));
                if (index < 0 || Voucher.Parser.ParseJson(d.Vouchers[index]) is not { } voucher || !allowed(voucher))
                    return false;
                change(voucher);
                d.Vouchers[index] = JsonFormatter.Default.Format(voucher);
                return true;
            }),
        });
}
