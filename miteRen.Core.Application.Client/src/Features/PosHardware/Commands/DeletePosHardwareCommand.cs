/*
 * Deletes one POS hardware device. The handler resolves the hardware configuration service in a
 * fresh scope, hands the whole command to DeleteDevice and wraps the returned flag as a success.
 * If an exception is thrown, it becomes a failure result that carries the exception message.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Commands;

public class DeletePosHardwareCommand : IRequest<Result<bool>>
{
    /// <summary>
    /// The device is created without a type, so none of the per-type defaults in the PosHardwareDto
    /// constructor apply and DeviceType stays null.
    /// </summary>
    public PosHardwareDto ItemToDelete { get; set; } = new PosHardwareDto();
}

public class DeletePosHardwareCommandHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<DeletePosHardwareCommand, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(DeletePosHardwareCommand request, CancellationToken cancellationToken)
    {
        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();

                var isOk = await service.DeleteDevice(request, cancellationToken);

                return await Result<bool>.SuccessAsync(isOk);
            }
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
