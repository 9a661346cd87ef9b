/*
 * Fetches a single voucher by item code and serial for a query that derives from
 * AuthorizedRpcBase. The handler resolves the voucher service in a new scope, awaits GetVoucher
 * and wraps the voucher as a success. An exception is turned into a failure result with its
 * message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries;
 
public class GetVoucherSerialQuery : AuthorizedRpcBase, IRequest<Result<VoucherDto>>
{
    public string ItemCode { get; set; } = string.Empty;
    public string Serial { get; set; } = string.Empty;   
}


public class GetVoucherSerialQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetVoucherSerialQuery, Result<VoucherDto>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<VoucherDto>> Handle(GetVoucherSerialQuery request, CancellationToken cancellationToken)
    {

        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
               var service = scope.ServiceProvider.GetRequiredService<IVoucherService>();

               var data = await service.GetVoucher(request, cancellationToken);
                                
               // Whatever GetVoucher returns, null included, is wrapped as a success. Callers must
               // check the data as well as the success flag.
               return await Result<VoucherDto>.SuccessAsync(data);
            }
        }
        catch (Exception ex)
        {
            return await Result<VoucherDto>.FailureAsync(ex.Message);
        }
    }
}
