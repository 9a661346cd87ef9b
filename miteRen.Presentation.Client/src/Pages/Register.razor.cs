/*
 * Code-behind for the register page that redraws itself when the layout service reports a change
 * and builds its CSS class pair from platform and orientation. OnInitialized subscribes to
 * LayoutService.OnChange, and Dispose removes that handler and stops the hotkey context.
 */
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Components;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.Register.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Text;
using KeyDownEventArgs = Toolbelt.Blazor.HotKeys2.KeyDownEventArgs;

namespace miteRen.Presentation.Client.Pages;

[Route("/register")]
public partial class Register : AppContextBase, IDisposable
{
    [Inject]
    private LayoutService LayoutService { get; set; } = null!;
    [Inject]
    private IHotKeyContext HotKeyContext { get; set; } = null!;
    protected override void OnInitialized()
    {
        base.OnInitialized();
        LayoutService.OnChange += OnLayoutChanged;
    }
    private void OnLayoutChanged()
    {
        // InvokeAsync runs StateHasChanged on the component's dispatcher, whichever thread raises
        // OnChange.
        InvokeAsync(StateHasChanged);
    }
    public void Dispose()
    {
        // Removing the handler keeps the service from calling into a page that is already gone.
        LayoutService.OnChange -= OnLayoutChanged;
        HotKeyContext.Stop();
        GC.SuppressFinalize(this);
    }

    private string GetClass()
    {
        var sb = new StringBuilder();
        if (MobileHelper.IsMobile)
            sb.Append("mobile");
        else
            sb.Append("desktop");
        sb.Append(' ');

        // Any mode other than Portrait counts as landscape, so a desktop in portrait yields
        // "desktop portrait".
        if (LayoutService.Mode == ScreenMode.Portrait)
            sb.Append("portrait");
        else
            sb.Append("landscape");

        return sb.ToString();
    }
}
