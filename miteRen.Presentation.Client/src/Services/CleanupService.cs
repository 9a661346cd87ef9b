/*
 * Cleanup disposes the payment terminal service and completes at once; Dispose suppresses
 * finalization and forces a garbage collection.
 */
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;

namespace miteRen.Presentation.Client.Services;

public class CleanupService(ISIXPaymentsPosTerminalService sixPaymentsPosTerminalService) : ICleanupService, IDisposable
{
    public Task Cleanup()
    {
        sixPaymentsPosTerminalService.Dispose();
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        GC.Collect();
    }
}
