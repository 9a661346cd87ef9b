/*
 * Looks up the vouchers for an item code and serial. The query also derives from
 * AuthorizedRpcBase. The handler reads the voucher service's asynchronous stream in a new scope,
 * keeps the entries that are not null and returns them as a list in a success result. An exception
 * returns a failure result with its message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries;
 
public class GetVoucherSerialListQuery : AuthorizedRpcBase, IRequest<Result<IList<VoucherDto>>>
{
    public string ItemCode { get; set; } = string.Empty;
    public string Serial { get; set; } = string.Empty;   
}


public class GetVoucherSerialListQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetVoucherSerialListQuery, Result<IList<VoucherDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<IList<VoucherDto>>> Handle(GetVoucherSerialListQuery request, CancellationToken cancellationToken)
    {

        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {

                var service = scope.ServiceProvider.GetRequiredService<IVoucherService>();

                var data = new List<VoucherDto>();
            
                // Items are consumed one at a time as the stream yields them, and the cancellation
                // token goes to the service. An exception part-way through the stream discards the
                // vouchers collected so far and produces a failure result.
                await foreach (var item in service.GetVoucherSerials(request, cancellationToken))
                {
                    // Null entries are dropped, so the list can be shorter than the stream and is
                    // empty if every entry is null.
                    if (item != null)
                    {
                       data.Add(item);
                    }
                }
                
                return await Result<IList<VoucherDto>>.SuccessAsync(data);
            }
        }
        catch (Exception ex)
        {
            return await Result<IList<VoucherDto>>.FailureAsync(ex.Message);
        }
    }
}
