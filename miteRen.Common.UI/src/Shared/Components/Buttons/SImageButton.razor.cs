/*
 * Blazor button that shows an image over a text label, can act as a toggle with a check mark, and
 * can lock itself briefly after a click. A click runs ButtonClicked, which ignores the click when
 * the button is disabled, read-only or locked. Otherwise it starts a debounce lock when
 * DebounceDelay is positive, flips Selected for radio-style buttons and reports the resulting
 * IsSelected through OnButtonClicked. UnlockAfterDebounceAsync later clears the lock and
 * re-renders, and Dispose cancels any unlock still waiting.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components.Buttons;

public class SImageButton : ComponentBase, IDisposable
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", IsSelected ? "button-container-button-selected" : "button-container-button");
        __builder.AddAttribute(2, "onclick", new System.Func<System.Threading.Tasks.Task>(async () => {
                        await this.ButtonClicked();
                        return;
                    }
                ));
        __builder.OpenElement(3, "div");
        // Adds the disabled class while Enabled is false or a debounce lock is active, so the lock
        // is visible on screen.
        __builder.AddAttribute(4, "class", "image-button " + (!this.Enabled || this.LockedInternal ? "image-button-disabled" : ""));
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "image-button-content");
        __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "button-image");
            __builder.OpenElement(9, "center");

                __builder.OpenElement(10, "img");
                __builder.AddAttribute(11, "src", ImageUrl);
                __builder.CloseElement();

            __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(12, "\r\n            ");
        __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "image-button-text");
            __builder.OpenElement(15, "center");

                __builder.OpenElement(16, "span");
                __builder.AddContent(17, Text);
                __builder.CloseElement();

            __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();

        // The check mark appears only for selectable radio-style buttons, the same condition under
        // which a click toggles Selected.
        if (Selectable && RadioButton) {
            __builder.OpenComponent<miteRen.Common.UI.Shared.Components.Buttons.SCheck>(18);
            __builder.AddComponentParameter(19, "Selected", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(Selected));
            __builder.AddComponentParameter(20, "Absolute", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.CloseComponent();
        }

__builder.CloseElement();
    }

    [Parameter]
    public EventCallback<bool> OnButtonClicked { get; set; }

    [Parameter]
    public string ImageUrl { get; set; } = string.Empty;

    [Parameter]
    public string Text { get; set; } = string.Empty;

    [Parameter]
    public bool Selectable { get; set; } = true;

    [Parameter]
    public bool RadioButton { get; set; } = true;

    [Parameter]
    public bool Selected { get; set; }

    /// <summary>
    /// Selection counts only when Selectable is true: Selected true with Selectable false gives
    /// false, both for styling and for the value sent to OnButtonClicked.
    /// </summary>
    private bool IsSelected => Selectable && Selected;

    [Parameter]
    public bool Enabled { get; set; } = true;

    [Parameter]
    public bool ReadOnly { get; set; }

    /// <summary>
    /// Lock length in milliseconds; zero or less means clicks are never locked.
    /// </summary>
    [Parameter]
    public int DebounceDelay { get; set; }

    private bool LockedInternal { get; set; }

    private CancellationTokenSource? _debounceCancellationTokenSource;

    public async Task ButtonClicked() {
        if (!Enabled || ReadOnly || LockedInternal) {
            return;
        }

        if (DebounceDelay > 0) {
            LockedInternal = true;

            // Cancels and disposes any earlier token source before replacing it, so only the
            // newest unlock task can clear the lock.
            CancelPendingDebounce();
            _debounceCancellationTokenSource = new CancellationTokenSource();

            // Lock ended with CancellationToken
            _ = UnlockAfterDebounceAsync(_debounceCancellationTokenSource.Token);
        }

        if (Selectable && RadioButton) {
            // Example: Selected false becomes true here and OnButtonClicked receives true; with
            // RadioButton false, Selected stays as is and the current IsSelected is sent.
            Selected = !Selected;
        }

        await OnButtonClicked.InvokeAsync(IsSelected);
    }

    private async Task UnlockAfterDebounceAsync(CancellationToken cancellationToken) {
        try {
            // Cancelling the token, as Dispose does, throws here and is swallowed below, so the
            // lock is left unchanged.
            await Task.Delay(DebounceDelay, cancellationToken);

            if (cancellationToken.IsCancellationRequested) {
                return;
            }

            LockedInternal = false;
            // The delay may resume off the renderer's context, so the re-render is dispatched
            // through InvokeAsync.
            await InvokeAsync(StateHasChanged);
        }
        catch (OperationCanceledException) {
        }
        catch (ObjectDisposedException) {
        }
    }

    private void CancelPendingDebounce() {
        _debounceCancellationTokenSource?.Cancel();
        _debounceCancellationTokenSource?.Dispose();
        _debounceCancellationTokenSource = null;
    }

    public void Dispose() {
        CancelPendingDebounce();
    }
}
