/*
 * Shows an icon button that opens a context menu overlay built from ContextMenuViewModel and
 * reports the chosen item through OnContextMenuItemClicked. A close applies the closing class for
 * OverlayAnimationDurationMs and then hides the overlay, unless a newer open or close has changed
 * OverlayAnimationVersion in the meantime.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Model;
using miteRen.Common.UI.Shared.Components.ContextMenu;
using Telerik.FontIcons;

namespace miteRen.Common.UI.Shared.Components.Buttons;

public partial class SContextMenuButton : ComponentBase
{
    private const int OverlayAnimationDurationMs = 150;

    [Parameter]
    [EditorRequired]
    public SContextMenuViewModel ContextMenuViewModel { get; set; } = new();

    [Parameter]
    public EventCallback<SContextMenuItemViewModel> OnContextMenuItemClicked { get; set; }

    [Parameter]
    public object Icon { get; set; } = (FontIcon)49;

    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public bool Enabled { get; set; } = true;

    private ElementReference AnchorElement { get; set; }

    private bool IsOverlayVisible { get; set; }

    private bool IsOverlayClosing { get; set; }

    private int OverlayAnimationVersion { get; set; }


    // Properties
    private string RootClass => JoinClasses("s-context-menu-button", Class);
    
    private string OverlayClass => IsOverlayClosing
        ? "s-context-menu-button-overlay s-context-menu-button-overlay-closing"
        : "s-context-menu-button-overlay";
    

    // Event handling
    private Task OpenMenu(MouseEventArgs args)
    {
        // Invalidates any close still in its delay, so that close will not hide the overlay being
        // opened here.
        OverlayAnimationVersion++;
        IsOverlayVisible = true;
        IsOverlayClosing = false;
        return InvokeAsync(StateHasChanged);
    }

    private async Task HandleContextMenuItemClicked(SContextMenuItemViewModel item)
    {
        // The overlay finishes its closing delay before the parent is told which item was chosen.
        await CloseOverlayAsync();
        await OnContextMenuItemClicked.InvokeAsync(item);
    }

    private async Task CloseOverlayAsync()
    {
        // Ignored when the overlay is already hidden or closing, so a second close does not
        // restart the animation.
        if (!IsOverlayVisible || IsOverlayClosing)
            return;

        var animationVersion = ++OverlayAnimationVersion;
        IsOverlayClosing = true;
        await InvokeAsync(StateHasChanged);

        await Task.Delay(OverlayAnimationDurationMs);

        // A newer open or close has taken over, so this close must not change visibility.
        if (animationVersion != OverlayAnimationVersion)
            return;

        IsOverlayVisible = false;
        IsOverlayClosing = false;
    }

    // Helpers
    private static string JoinClasses(params string?[] classes)
    {
        // Null, empty and whitespace entries are skipped; for example, ("s-context-menu-button",
        // null) yields "s-context-menu-button".
        return string.Join(" ", classes.Where(item => !string.IsNullOrWhiteSpace(item)));
    }
}
