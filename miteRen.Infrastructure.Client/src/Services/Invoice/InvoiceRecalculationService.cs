/*
 * Debounces recalculation requests: each new request cancels the pending or running one, waits
 * StartDelayMs, then runs the supplied action with a cancellation token. Every request gets its
 * own completion task. A superseded request's task ends canceled, and only the latest request's
 * task reports success or the action's exception. WaitForIdleAsync lets callers wait until the
 * most recent request settles, and it follows any replacements that happen while it waits.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services.Invoice
{
    public class InvoiceRecalculationService
    {
        /// <summary>
        /// Guards the swap of the token source, the running task and the completion, so that
        /// concurrent requests cannot interleave.
        /// </summary>
        private readonly Lock _lock = new();

        private CancellationTokenSource? _cts;
        private Task? _runningTask;
        private TaskCompletionSource? _completion;
        private int counter;

        /// <summary>
        /// Da li je kalkulacija trenutno u toku.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                lock (_lock)
                {
                    var task = _runningTask;
                    return task is not null && !task.IsCompleted;
                }
            }
        }
    
        /// <summary>
        /// Vreme (u ms) koje se čeka pre pokretanja kalkulacije.
        /// </summary>
        public int StartDelayMs { get; set; } = 500;

        public Task RequestRecalculation(Func<CancellationToken, Task> action)
        {
            CancellationToken token;
            CancellationTokenSource localCts;
    
            lock (_lock)
            {
                _cts?.Cancel();
                _cts?.Dispose();
                // Ends the previous caller's awaited task as canceled, even if its action has not
                // yet observed the token.
                _completion?.TrySetCanceled();

                _cts = new CancellationTokenSource();
                 
                token = _cts.Token;
                localCts = _cts;
                _completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

                // If the token is canceled before the delegate starts, Task.Run does not run it at
                // all.
                _runningTask = Task.Run(async () =>
                {
                    try
                    {
                        if (StartDelayMs > 0)
                        {
                            await Task.Delay(StartDelayMs, token);
                        }
                        token.ThrowIfCancellationRequested();
                        counter++;
                        await action(token);
                        
                        // Comparing localCts with the field confirms that no newer request has
                        // replaced this one; a superseded run leaves the current completion
                        // untouched.
                        if (!token.IsCancellationRequested && localCts == _cts)
                        {
                            _completion.TrySetResult();
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        if (localCts == _cts)
                        {
                            _completion.TrySetCanceled(token);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (localCts == _cts)
                        {
                            _completion.TrySetException(ex);
                        }
                    }
                }, token);

                return _completion.Task;
            }
        }

        /// <summary>
        /// Awaits until no recalculation is running.
        /// </summary>
        public async Task WaitForIdleAsync()
        {
            while (true)
            {
                Task? completion;
                lock (_lock)
                {
                    // There is nothing to wait for when no run was ever started or the last run
                    // has finished.
                    if (_runningTask is null || _runningTask.IsCompleted || _completion is null)
                    {
                        break;
                    }

                    completion = _completion.Task;
                }

                try
                {
                    await completion.ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // A canceled completion means a newer request replaced it, so the loop awaits
                    // that newer request unless nothing is running. Exceptions other than
                    // cancellation thrown by the action propagate to the caller.
                    if (!IsRunning)
                    {
                        break;
                    }
                }
            }
        }
    }
}
