/*
 * Lays out a split button: a main button that raises OnClick, and a trigger that opens an overlay
 * context menu. Its CSS classes are built from fixed names, the virtual base class and
 * caller-supplied extras. The trigger shows the overlay. A click on the overlay or on a menu item
 * closes it through CloseOverlayAsync, which applies a closing state for
 * OverlayAnimationDurationMs and then hides the overlay. OverlayAnimationVersion is the shared
 * state that stops a late close from hiding an overlay that was reopened in the meantime.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Model;
using miteRen.Common.UI.Shared.Components.ContextMenu;
using Telerik.Blazor.Components;
using Telerik.FontIcons;


namespace miteRen.Common.UI.Shared.Components.Buttons
{
    public partial class SContextButton : ComponentBase
    {
        /// <summary>
        /// How long CloseOverlayAsync waits, with the closing class applied, before it hides the
        /// overlay.
        /// </summary>
        private const int OverlayAnimationDurationMs = 150;

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public RenderFragment? ContextButtonContent { get; set; }

        [Parameter]
        public RenderFragment? ContextMenuContent { get; set; }

        [Parameter]
        public SContextMenuViewModel? ContextMenuViewModel { get; set; }


        // Events
        [Parameter]
        public EventCallback<MouseEventArgs> OnClick { get; set; }

        [Parameter]
        public EventCallback<MouseEventArgs> OnContextClick { get; set; }

        [Parameter]
        public EventCallback<SContextMenuItemViewModel> OnContextMenuItemClicked { get; set; }



        // Parameters
        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public bool ContextEnabled { get; set; } = true;

        [Parameter]
        public string ThemeColor { get; set; } = "primary";

        [Parameter]
        public string Class { get; set; } = default!;

        [Parameter]
        public string ButtonClass { get; set; } = default!;

        [Parameter]
        public string ContextClass { get; set; } = default!;


        // State
        private ElementReference ContextButtonElement { get; set; }

        private bool IsOverlayVisible { get; set; }

        private bool IsOverlayClosing { get; set; }

        /// <summary>
        /// Bumped on every open and on every close that starts; a pending close only finishes if it
        /// still holds the latest value.
        /// </summary>
        private int OverlayAnimationVersion { get; set; }


        // Properties
        [Parameter]
        public object ContextIcon { get; set; } = (FontIcon)21;

        [Parameter]
        public string ContextTitle { get; set; } = default!;

        /// <summary>
        /// Empty or whitespace parts are dropped, so with no Class this is just "s-context-button".
        /// </summary>
        private string RootClass => JoinClasses("s-context-button", Class);

        private string MainButtonClass => JoinClasses("s-context-button-main", GetBaseClass(), ButtonClass);

        private string ContextButtonClass => JoinClasses("s-context-button-trigger", GetBaseClass(), ContextClass);

        private string OverlayClass => IsOverlayClosing
            ? "s-context-button-overlay s-context-button-overlay-closing"
            : "s-context-button-overlay";


        // Event handling
        private Task OnMainClick(MouseEventArgs args)
        {
            return OnClick.InvokeAsync(args);
        }

        private async Task OnContextButtonClick(MouseEventArgs args)
        {
            // Bumping the version invalidates any close still waiting on its delay, and clearing
            // IsOverlayClosing removes its closing class.
            OverlayAnimationVersion++;
            IsOverlayVisible = true;
            IsOverlayClosing = false;
            // Requests a render of the visible overlay before OnContextClick runs.
            await InvokeAsync(StateHasChanged);
            await OnContextClick.InvokeAsync(args);
        }

        private Task OnOverlayClick()
        {
            return CloseOverlayAsync();
        }

        private async Task HandleContextMenuItemClicked(SContextMenuItemViewModel item)
        {
            // The parent's handler runs first, and the overlay starts closing only after it
            // completes.
            await OnContextMenuItemClicked.InvokeAsync(item);
            await CloseOverlayAsync();
        }

        private async Task CloseOverlayAsync()
        {
            // A hidden overlay, or one already closing, is left alone, so repeated clicks do not
            // restart the delay.
            if (!IsOverlayVisible || IsOverlayClosing)
                return;

            var animationVersion = ++OverlayAnimationVersion;
            IsOverlayClosing = true;
            await InvokeAsync(StateHasChanged);

            await Task.Delay(OverlayAnimationDurationMs);

            // Example: a close takes version 4, and a reopen during the delay makes it 5, so this
            // check returns early and the reopened overlay stays visible.
            if (animationVersion != OverlayAnimationVersion)
                return;

            IsOverlayVisible = false;
            IsOverlayClosing = false;
        }


        // Logic
        #region Logic

        public virtual string GetBaseClass()
        {
            // Empty by default, which JoinClasses drops; derived components override it to add
            // their own class to both buttons.
            return string.Empty;
        }

        #endregion


        // Helpers
        private static string JoinClasses(params string[] classes)
        {
            // Example: ("a", "", " ", "b") yields "a b".
            return string.Join(" ", classes.Where(item => !string.IsNullOrWhiteSpace(item)));
        }
    }
}
