/*
 * Runs an asynchronous delegate on the thread pool, keyed by the method it points to, so that
 * starting the same method again cancels the previous run. Under a lock, the old run's token
 * source is cancelled, disposed and replaced before the new task starts. An optional wrapper is
 * started first and is later filled with the result or the exception. An optional delay runs
 * before each call, and the call can repeat in a loop.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Common.Helpers;

public static class TaskHelper
{
    /// <summary>
    /// Token source of the latest run for each key. The lock makes cancel-and-replace a single step
    /// for concurrent starts of the same key.
    /// </summary>
    private static readonly ConcurrentDictionary<string, CancellationTokenSource> CancellationTokens = new();
    /// <summary>
    /// Latest task started for each key; each start overwrites the entry.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Task> RunningTasks = new();

    /// <summary>
    /// With Loop set, the action repeats after every success or failure until cancelled. StartDelay
    /// is awaited before every call, so StartDelay 500 waits 500 ms before each one.
    /// </summary>
    public static void ExecuteTask<T>(Func<CancellationToken, Task<T>> Action, TaskResultWrapper<T> TaskResultWrapper = null, int StartDelay = 0, bool Loop = false)
    {
        TaskResultWrapper?.Start();

        var key = GetKey(Action);

        var cts = new CancellationTokenSource();
        // Read once here: a later start of the same action disposes cts while this run may still be going.
        var token = cts.Token;

        // Cancel prev task if present
        lock (CancellationTokens)
        {
            if (CancellationTokens.TryGetValue(key, out var oldCts))
            {
                // Exceptions from Cancel are swallowed so the old source is still disposed and
                // replaced.
                try { oldCts.Cancel(); } catch { /* ignore */ }
                oldCts.Dispose();
            }
            CancellationTokens[key] = cts;
        }

        // Record the new running task
        RunningTasks[key] = Task.Run(async () =>
        {
            do
            {
                try
                {
                    if (token.IsCancellationRequested) break;
                    if (StartDelay > 0) await Task.Delay(StartDelay, token);
                    token.ThrowIfCancellationRequested();

                    var result = await Action(token);

                    // A result that arrives after cancellation is dropped and the loop ends, so a
                    // superseded run never writes to the wrapper.
                    if (!token.IsCancellationRequested)
                    {
                        if(TaskResultWrapper != null)
                        {
                            TaskResultWrapper.Result = result;
                            TaskResultWrapper.Finished = true;
                            // TrySetResult succeeds only once, so in loop mode the completion
                            // source keeps the first outcome while Result and Finished are updated
                            // on later calls.
                            TaskResultWrapper.CompletionSource.TrySetResult();
                        }
                    }
                    else break;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation, including during the delay, ends the run and leaves the
                    // wrapper as it was.
                    break;
                }
                catch (Exception ex)
                {
                    if (TaskResultWrapper != null)
                    {
                        TaskResultWrapper.Result = default;
                        TaskResultWrapper.Exception = ex;
                        TaskResultWrapper.Finished = true;
                        TaskResultWrapper.CompletionSource.TrySetException(ex);
                        // Invoke OnFinished when task fails
                        TaskResultWrapper.OnFinished?.Invoke(default, ex);
                    }
                    // A single-shot run ends on failure; a looping run tries again after the next
                    // delay.
                    if (!Loop) break;
                }
            } while (Loop);
        }, cts.Token);
    }

    /// <summary>
    /// Same flow as the generic overload, with no result; unlike it, a call that returns after
    /// cancellation is still marked Finished.
    /// </summary>
    public static void ExecuteTask(this Func<CancellationToken, Task> Action, TaskResultWrapper TaskResultWrapper = null, int StartDelay = 0, bool Loop = false)
    {
        TaskResultWrapper?.Start();

        var key = GetKey(Action);

        var cts = new CancellationTokenSource();
        // Read once here: a later start of the same action disposes cts while this run may still be going.
        var token = cts.Token;

        // Cancel prev task if present
        lock (CancellationTokens)
        {
            if (CancellationTokens.TryGetValue(key, out var oldCts))
            {
                try { oldCts.Cancel(); } catch { /* ignore */ }
                oldCts.Dispose();
            }
            CancellationTokens[key] = cts;
        }

        // Record the new running task
        RunningTasks[key] = Task.Run(async () =>
        {
            do
            {
                try
                {
                    if (token.IsCancellationRequested) break;
                    if (StartDelay > 0) await Task.Delay(StartDelay, token);
                    token.ThrowIfCancellationRequested();

                    await Action(token);

                    if (TaskResultWrapper != null)
                    {
                        TaskResultWrapper.Finished = true;
                        TaskResultWrapper.CompletionSource.TrySetResult();
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    if (TaskResultWrapper != null)
                    {
                        TaskResultWrapper.Exception = ex;
                        TaskResultWrapper.Finished = true;
                        TaskResultWrapper.CompletionSource.TrySetException(ex);
                        // Invoke OnFinished when task fails
                        TaskResultWrapper.OnFinished?.Invoke(ex);
                    }
                    if (!Loop) break;
                }
            } while (Loop);
        }, cts.Token);
    }

    /// <summary>
    /// Delegates to the same method share a key even when their targets differ, so starting one
    /// cancels the other.
    /// </summary>
    private static string GetKey(Delegate Action)
    {
        return Action.Method.DeclaringType?.FullName + "." + Action.Method.Name;
    }
}
