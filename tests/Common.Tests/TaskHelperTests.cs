/*
 * Tests TaskHelper.ExecuteTask with TaskResultWrapper, covering three cases: a restarted run
 * replaces the earlier one, a failing run reports its own error, and two different objects'
 * same-named methods do not interfere. Each test holds its runs on TaskCompletionSource gates so
 * it can choose the order in which they finish. It then waits on the wrapper's Completion or
 * OnFinished with a five-second limit.
 */
using miteRen.Common.Helpers;

namespace Common.Tests;

/// <summary>TaskHelper runs one task per action, cancelling the earlier run when the action starts again.</summary>
public class TaskHelperTests
{
    [Fact]
    public async Task A_run_started_again_keeps_the_earlier_run_out_of_the_wrapper()
    {
        var gates = new[] { new TaskCompletionSource<string>(), new TaskCompletionSource<string>() };
        var started = new SemaphoreSlim(0);
        var calls = 0;
        Func<CancellationToken, Task<string>> sync = async _ =>
        {
            // Each call takes its own gate in call order, so the first run waits on gates[0] and
            // the restarted run waits on gates[1].
            var gate = gates[Interlocked.Increment(ref calls) - 1];
            // Signals the test that this run has begun, so the second ExecuteTask is issued only
            // while the first is already in flight.
            started.Release();
            return await gate.Task;
        };
        var wrapper = new TaskResultWrapper<string>(true);

        TaskHelper.ExecuteTask(sync, wrapper);
        await started.WaitAsync();
        TaskHelper.ExecuteTask(sync, wrapper);
        await started.WaitAsync();
        gates[0].SetResult("first");
        // The first run finishes first, and the pause gives its result time to reach the wrapper;
        // the "second" assertion shows that it never does.
        await Task.Delay(200);
        gates[1].SetResult("second");

        await wrapper.Completion.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Null(wrapper.Exception);
        Assert.Equal("second", wrapper.Result);
    }

    [Fact]
    public async Task A_failing_run_calls_back_with_its_exception_and_no_earlier_result()
    {
        var fail = false;
        // The lambda captures the fail flag, so both runs use one delegate that succeeds the first
        // time and throws the second.
        Func<CancellationToken, Task<string>> load = async _ =>
        {
            await Task.Yield();
            return fail ? throw new InvalidOperationException("offline") : "first";
        };
        var wrapper = new TaskResultWrapper<string>(true);
        TaskHelper.ExecuteTask(load, wrapper);
        await wrapper.Completion.WaitAsync(TimeSpan.FromSeconds(5));

        fail = true;
        var outcome = new TaskCompletionSource<(string, Exception)>();
        // The callback is attached only after the first run has completed, so it sees just the
        // failing run, and TrySetResult ignores any repeat call.
        wrapper.OnFinished = (result, ex) => outcome.TrySetResult((result, ex));
        TaskHelper.ExecuteTask(load, wrapper);

        var (result, ex) = await outcome.Task.WaitAsync(TimeSpan.FromSeconds(5));
        // A null result shows that the earlier "first" is not handed on with the exception.
        Assert.Null(result);
        Assert.Equal("offline", ex.Message);
    }

    private sealed class Till(Task<string> gate) { public Task<string> Load(CancellationToken _) => gate; }
    private sealed class Shelf(Task<string> gate) { public Task<string> Load(CancellationToken _) => gate; }

    [Fact]
    public async Task Same_named_methods_of_two_classes_in_one_namespace_run_side_by_side()
    {
        var gate = new TaskCompletionSource<string>();
        var (till, shelf) = (new TaskResultWrapper<string>(true), new TaskResultWrapper<string>(true));

        // Both Load methods wait on the same gate, so the Shelf run starts while the Till run is
        // still pending, and both must still complete with "done".
        TaskHelper.ExecuteTask<string>(new Till(gate.Task).Load, till);
        TaskHelper.ExecuteTask<string>(new Shelf(gate.Task).Load, shelf);
        gate.SetResult("done");

        await Task.WhenAll(till.Completion, shelf.Completion).WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(("done", "done"), (till.Result, shelf.Result));
    }
}
