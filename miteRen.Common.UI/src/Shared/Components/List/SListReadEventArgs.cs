/*
 * Carries one paged read: the caller fixes the window and the cancellation token, and the handler
 * fills Items and TotalCount, which start empty and zero.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace miteRen.Common.UI.Shared.Components.List;

public sealed class SListReadEventArgs<TItem>
{
    public SListReadEventArgs(
        int startIndex,
        int count,
        CancellationToken cancellationToken)
    {
        // Negative inputs clamp to zero, so a start of -5 becomes 0.
        StartIndex = Math.Max(startIndex, 0);
        Count = Math.Max(count, 0);
        CancellationToken = cancellationToken;
    }

    public int StartIndex { get; }

    public int Count { get; }

    public CancellationToken CancellationToken { get; }

    public IEnumerable<TItem> Items { get; set; } = Array.Empty<TItem>();

    public int TotalCount { get; set; }
}
