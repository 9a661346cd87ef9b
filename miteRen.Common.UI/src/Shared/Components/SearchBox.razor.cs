#pragma warning disable BL0007 // Component parameters should be auto properties
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Shared.Components.Controls;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telerik.Blazor.Components.Common;

namespace miteRen.Common.UI.Shared.Components;

public partial class SearchBox : ComponentBase, IDisposable
{
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public string Class { get; set; } = string.Empty;
    [Parameter] public string Tooltip { get; set; } = string.Empty;
    [Parameter] public string Id { get; set; }
    [Parameter] public string DefaultValue { get; set; } = string.Empty;
    public string lastDefaultValue { get; set; } = string.Empty;
    [Parameter] public int DebounceDelay { get; set; } = 500;
    [Parameter] public bool UseSingleDebounce { get; set; }
    [Parameter] public EventCallback<string> OnValueChanged { get; set; }
    [Parameter] public EventCallback<string> OnValueConfirmed { get; set; }
    [Parameter] public bool MultiLayoutSearch { get; set; }
    public STextBox InputRef { get; set; }
    [Parameter] public string Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    private int Layout { get; set; }
    private Dictionary<int, string> LayoutQueries { get; set; } = new Dictionary<int, string>();
    private string searchValue;
    private CancellationTokenSource searchCancellationTokenSource;

    /// <summary>
    /// Sets the value from code and raises ValueChanged only when the text actually differs, so
    /// setting the current text again raises no events.
    /// </summary>
    public async Task SetValueAsync(string value)
    {
        if (!SetSearchValue(value, true))
            return;

        await ValueChanged.InvokeAsync(searchValue);
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Updates the stored search text and optionally queues the debounced search handler.
    /// </summary>
    /// <param name="value">The search text value.</param>
    /// <param name="queueSearch">Whether the search should be started asynchronously.</param>
    /// <returns>True when the value changed, otherwise false.</returns>
    private bool SetSearchValue(string value, bool queueSearch)
    {
        // Value is synced even when the text is unchanged, so the bound parameter never lags
        // behind searchValue.
        Value = value;

        if (value == searchValue)
            return false;

        searchValue = value;

        if (queueSearch)
            QueueSearch(searchValue);

        return true;
    }

    /// <summary>
    /// Cancels any pending search work and starts a new debounced invocation.
    /// </summary>
    /// <param name="value">The latest search text to pass to the handler.</param>
    private void QueueSearch(string value)
    {
        // Each new value cancels the previous pending search, so only the last value within the
        // debounce window reaches OnValueChanged.
        CancelPendingSearch();

        var cancellationTokenSource = new CancellationTokenSource();
        searchCancellationTokenSource = cancellationTokenSource;

        // Fire-and-forget: cancellation is swallowed inside DebouncedSearchAsync. A null value is
        // passed on as an empty string.
        _ = DebouncedSearchAsync(value ?? string.Empty, cancellationTokenSource.Token);
    }

    /// <summary>
    /// Waits for the configured debounce interval and then invokes the search handler.
    /// </summary>
    /// <param name="value">The search text.</param>
    /// <param name="cancellationToken">Token used to cancel the pending search.</param>
    private async Task DebouncedSearchAsync(string value, CancellationToken cancellationToken)
    {
        try
        {
            // A newer keystroke cancels this token during the delay, which throws
            // OperationCanceledException and skips the search.
            await Task.Delay(DebounceDelay, cancellationToken);
            await OnSearchAsync(value, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // A newer keystroke replaced this search invocation.
        }
    }

    public async Task ClearValue()
    {
        // Clearing searches right away instead of after the debounce delay, so any queued search
        // is cancelled first to stop it firing later with old text.
        CancelPendingSearch();
        SetSearchValue(string.Empty, false);

        await ValueChanged.InvokeAsync(searchValue);
        await OnSearchAsync(searchValue);
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Cancels and releases any pending search debounce task.
    /// </summary>
    private void CancelPendingSearch()
    {
        searchCancellationTokenSource?.Cancel();
        searchCancellationTokenSource?.Dispose();
        searchCancellationTokenSource = null;
    }

    private async Task KeyHandlerNtb(KeyboardEventArgs e)
    {
        // Waits 200 ms before confirming. This gives a pending ValueChanged from the text box time
        // to update searchValue before Enter reports it.
        await Task.Delay(200);
        if (e.Code != null)
        {
            if (e.Code.Equals("Enter") || e.Code.Equals("NumpadEnter"))
                await OnValueConfirmed.InvokeAsync(searchValue ?? string.Empty);
        }
    }

    public Task SetFocus()
    {
        return InputRef?.Focus() ?? Task.CompletedTask;
    }


    public bool IsFocused { get { return false; } }


    /// <summary>
    /// Called by the text box. When UseSingleDebounce is set, the text box itself does not debounce
    /// and only this component's delay applies.
    /// </summary>
    protected async Task ChangeValue(string value)
    {
        if (!SetSearchValue(value, true))
            return;

        await ValueChanged.InvokeAsync(Value);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // A new non-empty DefaultValue takes priority over Value for this render. Tracking
        // lastDefaultValue makes sure it is applied only once per distinct value.
        if (!string.IsNullOrEmpty(DefaultValue) && lastDefaultValue != DefaultValue)
        {
            SetSearchValue(DefaultValue, true);
            lastDefaultValue = DefaultValue;
            return;
        }

        if (Value != searchValue)
            SetSearchValue(Value, true);
    }

    /// <summary>
    /// Raises the search event on the UI synchronization context.
    /// </summary>
    /// <param name="value">The search text.</param>
    /// <param name="cancellationToken">Token used to cancel the event dispatch.</param>
    private Task OnSearchAsync(string value, CancellationToken cancellationToken = default)
    {
        return InvokeAsync(() =>
        {
            // The token can be cancelled between the delay ending and this dispatch running on the
            // renderer, so it is checked again here.
            if (cancellationToken.IsCancellationRequested)
                return Task.CompletedTask;

            return OnValueChanged.InvokeAsync(value ?? string.Empty);
        });
    }

    public void SwitchLayout(int LayoutNumber)
    {
        // The task is not awaited, so exceptions from ValueChanged or rendering are not seen by
        // the caller.
        SwitchLayoutAsync(LayoutNumber);
    }

    public async Task SwitchLayoutAsync(int LayoutNumber)
    {
        // Each layout keeps its own query. For example, leaving layout 0 with "milk" stores it;
        // going back to layout 0 restores "milk". A layout never seen before restores null.
        if (MultiLayoutSearch && this.Layout != LayoutNumber)
        {
            if (!LayoutQueries.TryAdd(this.Layout, searchValue))
                LayoutQueries[this.Layout] = searchValue;

            this.Layout = LayoutNumber;
            LayoutQueries.TryGetValue(LayoutNumber, out var newQuery);

            // Restoring the other layout's query also queues a debounced search with that text.
            if (SetSearchValue(newQuery, true))
            {
                await ValueChanged.InvokeAsync(searchValue);
                await InvokeAsync(StateHasChanged);
            }
        }
    }

    /// <summary>
    /// Releases resources owned by the search box component.
    /// </summary>
    public void Dispose()
    {
        CancelPendingSearch();
    }
}
