/*
 * Sends the registration command to the auth client service. A non-null RegisterDeviceDto becomes
 * a success, and null becomes the failure "Result is empty!".
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Auth.Commands;

public class RegisterDeviceCommandHandler(IAuthClientService authService) : IRequestHandler<RegisterDeviceCommand, Result<RegisterDeviceDto>>
{
    public IAuthClientService AuthClientService { get; } = authService;

    public async Task<Result<RegisterDeviceDto>> Handle(RegisterDeviceCommand request, CancellationToken cancellationToken)
    {
        try
        {
            var res = await AuthClientService.RegisterDevice(request, cancellationToken);
            // Only null is rejected; the returned Status flag is not checked, unlike in the login
            // handler.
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
            // Any exception becomes a failure that uses the inner exception's message when one
            // exists, otherwise the outer message.
            return await Result<RegisterDeviceDto>.FailureAsync(ex.InnerException?.Message ?? ex.Message);
        }
    }
}
