/*
 * Holds a counter that is read and bumped atomically, rising by one on each MarkReplaced call.
 */
using System.Threading;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Infrastructure.Client.Services;

public sealed class CodeTableFileGeneration : ICodeTableFileGeneration
{
    private long _version;

    public long Version => Interlocked.Read(ref _version);

    public void MarkReplaced()
    {
        Interlocked.Increment(ref _version);
    }
}
