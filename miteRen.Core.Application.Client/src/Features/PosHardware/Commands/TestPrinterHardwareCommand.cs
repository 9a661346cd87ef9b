/*
 * Sends a test print to the printer described in the command. A new scope supplies the hardware
 * configuration service, and TestPrint receives the whole request. Its boolean is returned as a
 * success result, and an exception is returned as a failure result with its message.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Commands;

public class TestPrinterHardwareCommand : IRequest<Result<bool>>
{
    public PosHardwareDto Printer { get; set; } = null!;

}

public class TestPrinterHardwareCommandHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<TestPrinterHardwareCommand, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(TestPrinterHardwareCommand request, CancellationToken cancellationToken)
    {
        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();

                // A false from TestPrint still produces a success result. Callers must read the
                // wrapped value, not just the success flag, to know whether the print worked.
                var isOk = await service.TestPrint(request, cancellationToken);

                return await Result<bool>.SuccessAsync(isOk);
            }
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
