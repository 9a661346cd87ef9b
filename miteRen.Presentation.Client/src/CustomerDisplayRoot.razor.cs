/*
 * Renders a customer-facing screen with a receipt panel beside a media area whose items come from
 * a manifest. Two injected services raise Changed events, and the handlers move onto the renderer
 * with InvokeAsync, swap in the new manifest or receipt snapshot, and re-render. On receipt
 * changes it highlights the first added item and keeps removed items on screen until a delayed
 * task drops them after their delete animation. In playlist mode each render may start an image
 * timer; the timer or a media error runs a fade-out, select-next, fade-in transition that stops
 * early when a counter shows the manifest changed or the component was disposed.
 */
using miteRen.Common.DTOs.CustomerDisplay;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Localization.Shared.Services;
using miteRen.Infrastructure.Client.Services;
using miteRen.Presentation.Client.Services.CustomerDisplay;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client;

public partial class CustomerDisplayRoot : ComponentBase, IDisposable
{
    [Inject] private ICommonParametersLoader ParametersLoader { get; set; } = default!;
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private IZenmerexStringLocalizerFactory LocalizerFactory { get; set; } = default!;

    [Inject] private CustomerDisplayReceiptService ReceiptState { get; set; } = default!;
    [Inject] private CustomerDisplayStateService DisplayState { get; set; } = default!;

    /// <summary>
    /// The list the markup iterates: the live receipt items plus items still playing their delete
    /// animation, put back near where they were.
    /// </summary>
    private readonly List<CustomerDisplayReceiptItem> _renderedReceiptItems = [];
    /// <summary>
    /// An id leaves this set either when its delayed removal runs or when the item shows up in the
    /// live snapshot again.
    /// </summary>
    private readonly HashSet<string> _deletingReceiptItemIds = new(StringComparer.Ordinal);
    private readonly CancellationTokenSource _disposeCancellation = new();
    private string _receiptCurrency = "€";
    /// <summary>
    /// Playlist items that raised a media error; SelectNextItem skips them until ApplyDisplayState
    /// clears the set.
    /// </summary>
    private readonly HashSet<string> _failedItemIds = new(StringComparer.Ordinal);
    private static readonly TimeSpan FadeDuration = TimeSpan.FromMilliseconds(350);
    private static readonly TimeSpan ReceiptItemDeleteDuration = TimeSpan.FromMilliseconds(250);
    private int _currentIndex;
    /// <summary>
    /// Id of the image whose timer is running, so the call from OnAfterRenderAsync after every
    /// render does not restart it.
    /// </summary>
    private string? _scheduledImageId;
    private CancellationTokenSource? _imageTimerCancellation;
    private bool _scrollReceiptToTop;
    private string? _animatedReceiptItemId;
    private bool _mediaVisible = true;
    /// <summary>
    /// Video for which the playback script has already run, so it runs once per item change.
    /// </summary>
    private string? _startedVideoId;
    private bool _transitioning;
    /// <summary>
    /// Records an advance requested during a transition; the transition's finally block starts one
    /// more.
    /// </summary>
    private bool _pendingAdvance;
    private int _mediaRenderVersion;
    /// <summary>
    /// Raised by ApplyDisplayState and Dispose; a transition captures it and stops after any await
    /// where it differs.
    /// </summary>
    private int _contentGeneration;

    private CustomerDisplayManifestDto? Manifest { get; set; }
    private CustomerDisplayReceiptSnapshot? Receipt { get; set; }
    private CustomerDisplayItemDto? CurrentItem { get; set; }
    /// <summary>
    /// Changes whenever either the manifest revision or the shown item changes.
    /// </summary>
    private string HtmlRenderKey => $"{Manifest?.Revision}:{CurrentItem?.Id}";
    private ClientLocalizer Loc { get; set; } = default!;
    private bool ShowInvoiceCompletedOverlay =>
        Receipt is { DocumentType: CustomerDisplayDocumentType.Invoice } &&
        Receipt.State == CustomerDisplayReceiptState.Completed;

    private string GetReceiptTitle()
    {
        // Without a snapshot the receipt service's active type is used; every type other than a
        // delivery note gets the purchase title.
        var documentType = Receipt?.DocumentType ?? ReceiptState.ActiveDocumentType;

        return documentType == CustomerDisplayDocumentType.DeliveryNote
            ? Loc.GetCustomerDisplayReceiptDeliveryNote()
            : Loc.GetCustomerDisplayReceiptPurchase();
    }

    protected override void OnInitialized()
    {
        // The language follows the configured country, with Croatia used when no parameters are
        // loaded.
        var country = ParametersLoader.CommonParameters?.Country ?? Country.Croatia;
        var localizer = new JsonStringLocalizer<ClientTempLocalizationLoader>(LocalizerFactory, country.GetLanguage().GetCultureId());
        Loc = new GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer(localizer);
        // Both subscriptions are removed in Dispose.
        DisplayState.Changed += OnDisplayChanged;
        ReceiptState.Changed += OnReceiptChanged;
        ApplyDisplayState();
        Receipt = ReceiptState.Snapshot;
        if (Receipt is not null)
        {
            _receiptCurrency = Receipt.Currency;
            // The initial items get no add or delete animation state.
            _renderedReceiptItems.AddRange(Receipt.Items);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // ScheduleImageAdvance returns early unless a new image is showing, so repeated renders do
        // not reset the timer.
        ScheduleImageAdvance();
        if (_scrollReceiptToTop)
        {
            _scrollReceiptToTop = false;
            await JS.InvokeVoidAsync("customerDisplay.scrollReceiptToTop");
        }

        // _startedVideoId is reset on every transition and manifest change, so the same video can
        // start again after being left.
        if (CurrentItem?.Type == CustomerDisplayContentType.Video && _startedVideoId != CurrentItem.Id)
        {
            _startedVideoId = CurrentItem.Id;
            await JS.InvokeVoidAsync("customerDisplay.ensureVideoPlayback");
        }
    }

    private void OnDisplayChanged(object? sender, EventArgs args)
    {
        // Events may arrive off the renderer's context, so state changes are made inside
        // InvokeAsync.
        _ = InvokeAsync(() =>
        {
            ApplyDisplayState();
            StateHasChanged();
        });
    }

    private void OnReceiptChanged(object? sender, CustomerDisplayReceiptChangedEventArgs args)
    {
        _ = InvokeAsync(() =>
        {
            var previous = Receipt;
            var updated = ReceiptState.Snapshot;
            // The diff is taken against the old snapshot before Receipt is replaced; removed items
            // are only looked for when they will be animated.
            var newItemId = FindNewReceiptItemId(previous, updated);
            var removedItems = args.AnimateRemovedItems ? FindRemovedReceiptItems(previous, updated) : [];
            // The scroll flag is consumed in OnAfterRenderAsync; when nothing is added, the
            // previous highlight id stays.
            _scrollReceiptToTop = newItemId is not null;
            if (newItemId is not null)
                _animatedReceiptItemId = newItemId;
            Receipt = updated;
            if (updated is not null)
                _receiptCurrency = updated.Currency;

            if (args.AnimateRemovedItems)
            {
                foreach (var removedItem in removedItems)
                {
                    // Add returns false for an item already deleting, so each id gets only one
                    // removal task.
                    if (!_deletingReceiptItemIds.Add(removedItem.Id))
                        continue;

                    _ = RemoveDeletedReceiptItemAfterAnimationAsync(removedItem.Id);
                }

                RebuildRenderedReceiptItems(updated?.Items ?? []);
            }
            else
            {
                // Pending deletions are dropped and the list mirrors the snapshot; their delayed
                // tasks later find the id missing and do nothing.
                _deletingReceiptItemIds.Clear();
                ReplaceRenderedReceiptItems(updated?.Items ?? []);
            }

            StateHasChanged();
        });
    }

    private string GetRootCssClass()
    {
        // Any side other than Left, including no manifest, puts the receipt on the right.
        var receiptSide = Manifest?.ReceiptSide == CustomerDisplayReceiptSide.Left ? "receipt-left" : "receipt-right";
        var contentVisibility = CurrentItem is null ? "without-content" : "with-content";

        return $"customer-display-root with-receipt {receiptSide} {contentVisibility}";
    }

    private string GetRootStyle()
    {
        // Defaults to 33 and is clamped, so 90 becomes 80 and 10 becomes 20.
        var percent = Math.Clamp(Manifest?.ReceiptWidthPercent ?? 33, 20, 80);
        return $"--customer-receipt-width: {percent}%;";
    }

    private static string? FindNewReceiptItemId(CustomerDisplayReceiptSnapshot? previous, CustomerDisplayReceiptSnapshot? updated)
    {
        // Only the first item absent from the old snapshot is returned, even if several were
        // added; with no old snapshot the first item counts as new.
        if (updated is null || updated.Items.Count == 0)
            return null;

        if (previous is null)
            return updated.Items[0].Id;

        var previousIds = previous.Items.Select(item => item.Id).ToHashSet(StringComparer.Ordinal);

        return updated.Items.FirstOrDefault(item => !previousIds.Contains(item.Id))?.Id;
    }

    private static List<CustomerDisplayReceiptItem> FindRemovedReceiptItems(CustomerDisplayReceiptSnapshot? previous, CustomerDisplayReceiptSnapshot? updated)
    {
        // A null updated snapshot means every previous item counts as removed; the result keeps
        // the previous order.
        if (previous is null || previous.Items.Count == 0)
            return [];

        var updatedIds = updated?.Items.Select(item => item.Id).ToHashSet(StringComparer.Ordinal)
            ?? new HashSet<string>();

        return previous.Items.Where(item => !updatedIds.Contains(item.Id)).ToList();
    }

    private string GetReceiptItemAnimationCssClass(string itemId)
    {
        // A deleting item never also gets the added class.
        if (_deletingReceiptItemIds.Contains(itemId))
            return "receipt-item-deleting";

        return itemId == _animatedReceiptItemId ? "receipt-item-added" : string.Empty;
    }

    private void RebuildRenderedReceiptItems(IReadOnlyList<CustomerDisplayReceiptItem> liveItems)
    {
        // Example: rendered [A,B,C] with B and C deleting and live [A]; positions are B=1, C=2, so
        // after replacing with [A], B goes in at 1 and C at Math.Min(2,2)=2, giving [A,B,C].
        var liveIds = liveItems.Select(item => item.Id).ToHashSet(StringComparer.Ordinal);
        // Items that came back live stop being treated as deleting.
        _deletingReceiptItemIds.ExceptWith(liveIds);
        // For a duplicated id, its first position in the rendered list is used.
        var previousPositions = _renderedReceiptItems
            .Select((item, index) => (item.Id, index))
            .GroupBy(entry => entry.Id, StringComparer.Ordinal)
            .ToDictionary(group => group.Key, group => group.First().index, StringComparer.Ordinal);
        // Inserting in ascending old position keeps deleting items in their former relative order.
        var deletingItems = _renderedReceiptItems
            .Where(item => _deletingReceiptItemIds.Contains(item.Id))
            .OrderBy(item => previousPositions[item.Id])
            .ToList();

        ReplaceRenderedReceiptItems(liveItems);
        foreach (var deletingItem in deletingItems)
        {
            var position = previousPositions[deletingItem.Id];
            // Math.Min clamps the index when the live list is shorter than before.
            _renderedReceiptItems.Insert(Math.Min(position, _renderedReceiptItems.Count), deletingItem);
        }
    }

    private void ReplaceRenderedReceiptItems(IEnumerable<CustomerDisplayReceiptItem> items)
    {
        _renderedReceiptItems.Clear();
        _renderedReceiptItems.AddRange(items);
    }

    private async Task RemoveDeletedReceiptItemAfterAnimationAsync(string itemId)
    {
        try
        {
            // The wait matches the delete animation length and is cancelled by Dispose.
            await Task.Delay(ReceiptItemDeleteDuration, _disposeCancellation.Token);
            await InvokeAsync(() =>
            {
                // If the id was already removed from the set by a rebuild or a non-animated
                // update, the rendered list is left unchanged.
                if (!_deletingReceiptItemIds.Remove(itemId))
                    return;

                // RemoveAll drops every rendered entry carrying this id.
                _renderedReceiptItems.RemoveAll(item => item.Id == itemId);
                StateHasChanged();
            });
        }
        catch (OperationCanceledException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
    }

    private void ApplyDisplayState()
    {
        // The old image timer is cancelled first so it cannot advance the new content; the
        // generation bump makes running transitions stop at their next check.
        CancelImageTimer();
        Manifest = DisplayState.Manifest;
        _currentIndex = 0;
        _startedVideoId = null;
        _mediaVisible = true;
        _transitioning = false;
        _pendingAdvance = false;
        _mediaRenderVersion++;
        _contentGeneration++;
        _failedItemIds.Clear();
        CurrentItem = Manifest?.Items.FirstOrDefault();
    }

    private void ScheduleImageAdvance()
    {
        // No timer while transitioning, outside playlist mode, for non-image items, when already
        // scheduled for this image, or while the media is faded out.
        if (_transitioning || Manifest is null || Manifest.Mode != CustomerDisplayMode.Playlist ||
            CurrentItem?.Type != CustomerDisplayContentType.Image || _scheduledImageId == CurrentItem.Id ||
            !_mediaVisible)
        {
            return;
        }

        CancelImageTimer();
        _scheduledImageId = CurrentItem.Id;
        _imageTimerCancellation = new CancellationTokenSource();
        // Seconds are clamped to 1–3600, so a duration of 0 shows the image for one second.
        var delay = TimeSpan.FromSeconds(Math.Clamp(CurrentItem.ImageDurationSeconds, 1, 3600));
        _ = AdvanceImageAfterDelayAsync(delay, _imageTimerCancellation.Token);
    }

    private async Task AdvanceImageAfterDelayAsync(TimeSpan delay, CancellationToken cancellationToken)
    {
        try
        {
            await Task.Delay(delay, cancellationToken);
            // The advance runs on the renderer's context.
            await InvokeAsync(AdvanceAsync);
        }
        catch (OperationCanceledException)
        {
        }
    }

    private Task AdvanceAsync()
    {
        return TransitionToNextAsync();
    }

    private Task HandleMediaErrorAsync()
    {
        // The failed item stays skipped until the manifest is applied again.
        if (CurrentItem is not null)
            _failedItemIds.Add(CurrentItem.Id);

        return TransitionToNextAsync();
    }

    private async Task TransitionToNextAsync()
    {
        // Requests made during a transition collapse into one pending advance.
        if (_transitioning)
        {
            _pendingAdvance = true;
            return;
        }

        CancelImageTimer();
        if (Manifest is null || Manifest.Mode != CustomerDisplayMode.Playlist || Manifest.Items.Count == 0)
            return;

        _transitioning = true;
        var generation = _contentGeneration;
        try
        {
            // Fade out and wait for the fade before swapping the item.
            _mediaVisible = false;
            StateHasChanged();
            await Task.Delay(FadeDuration);
            if (generation != _contentGeneration)
                return;
            // When every item has failed, content is cleared and the root class becomes
            // without-content.
            if (!SelectNextItem())
            {
                CurrentItem = null;
                _mediaVisible = true;
                StateHasChanged();
                return;
            }

            _startedVideoId = null;
            _mediaRenderVersion++;
            StateHasChanged();
            // Let the new opacity:0 state commit before re-enabling opacity transitions.
            await Task.Delay(50);
            if (generation != _contentGeneration)
                return;
            _mediaVisible = true;
            StateHasChanged();
        }
        finally
        {
            _transitioning = false;
            // A pending advance starts a fresh transition through InvokeAsync; otherwise the image
            // timer is scheduled for the new item. Neither happens if the generation changed.
            if (_pendingAdvance && generation == _contentGeneration)
            {
                _pendingAdvance = false;
                _ = InvokeAsync(TransitionToNextAsync);
            }
            else if (generation == _contentGeneration)
            {
                ScheduleImageAdvance();
            }
        }
    }

    private bool SelectNextItem()
    {
        if (Manifest is null)
            return false;

        // Starting at offset 1 makes the current item the last candidate: with 3 items and index 2
        // the order is 0, 1, 2. False only when all items have failed.
        for (var offset = 1; offset <= Manifest.Items.Count; offset++)
        {
            var candidateIndex = (_currentIndex + offset) % Manifest.Items.Count;
            var candidate = Manifest.Items[candidateIndex];
            if (_failedItemIds.Contains(candidate.Id))
                continue;

            _currentIndex = candidateIndex;
            CurrentItem = candidate;
            return true;
        }

        return false;
    }

    private void CancelImageTimer()
    {
        _scheduledImageId = null;
        // The field is set to null afterwards, so repeated calls do nothing.
        _imageTimerCancellation?.Cancel();
        _imageTimerCancellation?.Dispose();
        _imageTimerCancellation = null;
    }

    private string FormatMoney(decimal value) => $"{value:N2} {_receiptCurrency}";
    private static string FormatPercent(decimal value) => $"{value:N2} %";

    /// <summary>
    /// Whole values print with no decimals and others with three, so 2 gives "2" and 1.5 gives
    /// "1.500" in the current culture's format.
    /// </summary>
    private static string FormatQuantity(decimal value) =>
        value.ToString(value == decimal.Truncate(value) ? "N0" : "N3");

    public void Dispose()
    {
        DisplayState.Changed -= OnDisplayChanged;
        ReceiptState.Changed -= OnReceiptChanged;
        _disposeCancellation.Cancel();
        _disposeCancellation.Dispose();
        // Makes any transition still waiting on a delay stop at its next generation check.
        _contentGeneration++;
        CancelImageTimer();
        GC.SuppressFinalize(this);
    }
}
