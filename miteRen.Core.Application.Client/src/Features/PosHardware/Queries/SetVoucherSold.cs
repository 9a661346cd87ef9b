/*
 * Records the sale of a voucher, identified by item code and serial, with an optional invoice
 * number, invoice year and value. The handler resolves the voucher service in a new scope, passes
 * the whole command to SellVoucher and wraps the resulting flag. An exception becomes a failure
 * result with its message.
 */
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries;

public class SetVoucherSoldCommand: AuthorizedRpcBase, IRequest<Result<bool>> 
{
    public string ItemCode { get; set; } = string.Empty;
    public string Serial { get; set; } = string.Empty;   
    /// <summary>
    /// Invoice number, year and value are nullable and reach SellVoucher unchanged; this handler
    /// checks none of them.
    /// </summary>
    public int? InvoiceNumber { get; set; }
    public int? InvoiceYear { get; set; }
    public decimal? Value { get; set; }
} 

public class SetVoucherSoldCommandHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<SetVoucherSoldCommand, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(SetVoucherSoldCommand request, CancellationToken cancellationToken)
    {
        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IVoucherService>();

                var result = await service.SellVoucher(request, cancellationToken);

                // A false from SellVoucher still yields a success result, so callers must read the
                // wrapped flag to know whether the sale was recorded.
                return await Result<bool>.SuccessAsync(result);
            }
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
