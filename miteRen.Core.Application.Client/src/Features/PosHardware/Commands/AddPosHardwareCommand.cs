/*
 * Adds one POS hardware device. The handler opens a new dependency-injection scope, resolves the
 * hardware configuration service from it and passes the whole command to AddDevice. The returned
 * flag is wrapped in a success result. An exception from any of these steps is caught and returned
 * as a failure result holding only the exception's message, so the exception itself is not thrown
 * on to the caller.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Commands;

public class AddPosHardwareCommand : IRequest<Result<bool>>
{
    public PosHardwareDto HardwareToAdd { get; set; } = null!;
}

public class AddPosHardwareCommandHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<AddPosHardwareCommand, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(AddPosHardwareCommand request, CancellationToken cancellationToken)
    {
        try
        {
            // Disposing the scope at the end of the block also disposes the scoped services
            // resolved from it, on both the success and the failure path.
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();

                var isOk = await service.AddDevice(request, cancellationToken);

                return await Result<bool>.SuccessAsync(isOk);
            }
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
