/*
 * Passes the lookup query to the auth client service and wraps the reply. A non-null DTO becomes a
 * success, null becomes the failure "Result is empty!", and any exception becomes a failure.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Auth.Queries;

public class GetRegisteredDeviceQueryHandler : IRequestHandler<GetRegisteredDeviceQuery, Result<RegisterDeviceDto>>
{
    public GetRegisteredDeviceQueryHandler(IAuthClientService authService) => AuthClientService = authService;

    public IAuthClientService AuthClientService { get; }

    public async Task<Result<RegisterDeviceDto>> Handle(GetRegisteredDeviceQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var res = await AuthClientService.GetRegisteredDevice(request, cancellationToken);
            // Only null is rejected; a DTO whose Status reports failure is still returned as a
            // success.
            if (res != null)
            {
                return await Result<RegisterDeviceDto>.SuccessAsync(res);
            }
            else
            {
                return await Result<RegisterDeviceDto>.FailureAsync("Result is empty!");
            }
        }
        catch (Exception ex)
        {
            // Uses the inner exception's message when present, otherwise the outer message.
            return await Result<RegisterDeviceDto>.FailureAsync(ex.InnerException?.Message ?? ex.Message);
        }
    }
}
