using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Services.CustomerDisplay;

/// <summary>
/// Runs the customer display while the main window lives: opens its window on the chosen monitor
/// and keeps its content synchronised, at the back end's interval and whenever asked.
/// </summary>
public sealed class CustomerDisplayCoordinator(
    CustomerDisplayMonitorService monitors,
    CustomerDisplayWindowManager windows,
    CustomerDisplaySynchronizationService synchronization,
    ClientLocalizer loc) : ICustomerDisplaySynchronizationTrigger
{
    private CancellationTokenSource? _running;

    public void Start()
    {
        if (_running is not null)
            return;
        _running = new CancellationTokenSource();

        if (monitors.GetSelection().MonitorId is not null)
            windows.Open(loc.GetCustomerDisplayWindowTitle());

        _ = RunAsync(_running.Token);
    }

    public void Stop()
    {
        _running?.Cancel();
        _running = null;
        windows.Close();
    }

    public void RequestSynchronization()
    {
        if (_running is { IsCancellationRequested: false } running)
            _ = SynchronizeAsync(running.Token);
    }

    private async Task RunAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            await SynchronizeAsync(cancellationToken);
            try
            {
                await Task.Delay(synchronization.Interval, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }

    private async Task SynchronizeAsync(CancellationToken cancellationToken)
    {
        try
        {
            await synchronization.SynchronizeAsync(cancellationToken);
        }
        catch (Exception)
        {
            // The next round tries again; the display keeps what it shows.
        }
    }
}
