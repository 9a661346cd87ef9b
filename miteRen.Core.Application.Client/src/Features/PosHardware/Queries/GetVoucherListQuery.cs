/*
 * Asks for the list of vouchers; the query itself carries no parameters. The handler resolves the
 * voucher service in a new scope, awaits GetVouchers and returns the items as a success. Any
 * exception is returned as a failure result with its message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries;

public class GetVoucherListQuery : IRequest<Result<IList<ItemDto>>>
{
 
}


public class GetVoucherListQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetVoucherListQuery, Result<IList<ItemDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<IList<ItemDto>>> Handle(GetVoucherListQuery request, CancellationToken cancellationToken)
    {

        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IVoucherService>();

                // The task is started here and awaited inside the call to SuccessAsync. A fault
                // from GetVouchers is thrown at that await, while the scope is still open, and is
                // caught below.
                var data = service.GetVouchers(request, cancellationToken);

                return await Result<IList<ItemDto>>.SuccessAsync(await data);
            }
        }
        catch (Exception ex)
        {
            return await Result<IList<ItemDto>>.FailureAsync(ex.Message);
        }
    }
}
