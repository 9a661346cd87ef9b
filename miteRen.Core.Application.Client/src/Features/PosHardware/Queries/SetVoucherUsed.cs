/*
 * Records that a voucher was used, identified by item code and serial, with an optional invoice
 * number, invoice year and value. A new scope supplies the voucher service, UseVoucher receives
 * the whole command, and its flag is returned as a success. A thrown exception is reported as a
 * failure result carrying its message.
 */
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries;

public class SetVoucherUsedCommand: AuthorizedRpcBase, IRequest<Result<bool>> 
{
    public string ItemCode { get; set; } = string.Empty;
    public string Serial { get; set; } = string.Empty;   
    /// <summary>
    /// These three values are optional and go to UseVoucher as given, with no checks in this
    /// handler.
    /// </summary>
    public int? InvoiceNumber { get; set; }
    public int? InvoiceYear { get; set; }
    public decimal? Value { get; set; }
}  

public class SetVoucherUsedCommandHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<SetVoucherUsedCommand, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(SetVoucherUsedCommand request, CancellationToken cancellationToken)
    {
        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IVoucherService>();

                var result = await service.UseVoucher(request, cancellationToken);

                // Success here means only that UseVoucher returned without an exception. A false
                // flag inside the result means the voucher was not marked as used.
                return await Result<bool>.SuccessAsync(result);
            }
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
