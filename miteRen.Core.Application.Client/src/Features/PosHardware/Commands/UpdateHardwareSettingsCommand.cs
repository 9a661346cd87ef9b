/*
 * Declares a request that carries a device id and a settings object. It also declares the handler
 * for UpdatePosHardwareCommand, the request that carries a whole PosHardwareDto. That handler
 * resolves the hardware configuration service in a new scope, calls UpdateDevice with the request
 * and wraps the result, or the exception message, in a Result.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Commands;

public class UpdateHardwareSettingsCommand : IRequest<Result<bool>>
{
    /// <summary>
    /// Starts empty rather than null, so code that reads it does not need a null check.
    /// </summary>
    public string DeviceId { get; set; } = string.Empty;
    public PosHardwareSettingsDto SettingsToUpdate { get; set; } = null!;
}

/// <summary>
/// This handler is registered for UpdatePosHardwareCommand, so that is the request type that
/// reaches UpdateDevice.
/// </summary>
public class UpdatePosHardwareCommandHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<UpdatePosHardwareCommand, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(UpdatePosHardwareCommand request, CancellationToken cancellationToken)
    {
        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();

                var isOk = await service.UpdateDevice(request, cancellationToken);

                return await Result<bool>.SuccessAsync(isOk);
            }
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
