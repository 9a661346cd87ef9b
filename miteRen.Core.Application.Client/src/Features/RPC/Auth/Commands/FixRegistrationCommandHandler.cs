/*
 * Passes the command straight to the auth client service and maps the outcome to a Result. A
 * non-null DTO becomes a success, null becomes the failure "Result is empty!", and any exception
 * also becomes a failure.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Auth.Commands;

public class FixRegistrationCommandHandler : IRequestHandler<FixRegistrationCommand, Result<RegisterDeviceDto>>
{
    public FixRegistrationCommandHandler(IAuthClientService authService) => AuthClientService = authService;

    public IAuthClientService AuthClientService { get; }

    public async Task<Result<RegisterDeviceDto>> Handle(FixRegistrationCommand request, CancellationToken cancellationToken)
    {
        try
        {
            var res = await AuthClientService.FixRegistration(request, cancellationToken);
            // The DTO's Status is not inspected here, so a returned DTO that reports failure still
            // counts as a success.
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
            // Prefers the inner exception's message and falls back to the outer one when there is
            // no inner exception.
            return await Result<RegisterDeviceDto>.FailureAsync(ex.InnerException?.Message ?? ex.Message);
        }
    }
}
