/*
 * Refunds a voucher identified by item code and serial. The command also derives from
 * AuthorizedRpcBase. The handler resolves the voucher service in a new scope, awaits RefundVoucher
 * with the whole command and returns its flag as a success. An exception is returned as a failure
 * result with its message.
 */
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries;

public class VoucherRefundCommand: AuthorizedRpcBase, IRequest<Result<bool>> 
{
    public string ItemCode { get; set; } = string.Empty;
    public string Serial { get; set; } = string.Empty;   
}


public class VoucherRefundCommandHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<VoucherRefundCommand, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(VoucherRefundCommand request, CancellationToken cancellationToken)
    {
        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IVoucherService>();

                var refunded = await service.RefundVoucher(request, cancellationToken);

                // A refund that RefundVoucher reports as false is still wrapped as a success. The
                // wrapped flag, not the result's success state, tells whether the refund happened.
                return await Result<bool>.SuccessAsync(refunded);
            }
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
