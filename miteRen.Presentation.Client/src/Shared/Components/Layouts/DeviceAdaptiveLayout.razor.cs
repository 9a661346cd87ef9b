/*
 * Renders either a stacked top/bottom layout or a side-by-side left/right layout, depending on the
 * screen mode reported by the injected layout service, and routes the caller's content fragments
 * into whichever child it picks. Orientation-specific fragments take precedence over the generic
 * left and right ones. When the service raises a mode change, the component turns on a
 * transitioning flag and re-renders so the fade animation runs. It then waits for the animation's
 * length, clears the flag and renders again. It subscribes to the service in OnInitialized and
 * unsubscribes in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components.Layouts;

public class DeviceAdaptiveLayout : ComponentBase, IDisposable
{
    /// <summary>
    /// Stylesheet emitted after the wrapper on every render; its 180ms fade matches the delay in
    /// OnScreenModeChanged, so the transitioning class is removed just as the animation ends.
    /// </summary>
    private const string LayoutStyle =
        "<style>\r\n    .adaptive-layout {\r\n        width: 100%;\r\n        height: 100%;\r\n    }\r\n\r\n    .adaptive-layout.transitioning {\r\n        animation: layoutFade 180ms ease;\r\n    }\r\n\r\n    @keyframes layoutFade {\r\n        0% {\r\n            opacity: 0;\r\n            transform: scale(0.97);\r\n        }\r\n\r\n        100% {\r\n            opacity: 1;\r\n            transform: scale(1);\r\n        }\r\n    }\r\n</style>";

    [Inject]
    private LayoutService LayoutService { get; set; } = default!;

    [Parameter]
    public RenderFragment? LeftContent { get; set; }

    [Parameter]
    public RenderFragment? RightContent { get; set; }

    [Parameter]
    public RenderFragment? PortraitLeftContent { get; set; }

    [Parameter]
    public RenderFragment? PortraitRightContent { get; set; }

    [Parameter]
    public RenderFragment? LandscapeLeftContent { get; set; }

    [Parameter]
    public RenderFragment? LandscapeRightContent { get; set; }

    [Parameter]
    public bool UseCustomUnits { get; set; } = false;

    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public string TopClass { get; set; } = string.Empty;

    [Parameter]
    public string BottomClass { get; set; } = string.Empty;

    [Parameter]
    public int TopBottomPercent { get; set; } = 50;

    [Parameter]
    public string TopHeight { get; set; } = "50%";

    [Parameter]
    public string BottomHeight { get; set; } = "50%";

    [Parameter]
    public bool BottomSticky { get; set; } = false;

    [Parameter]
    public string VerticalSpace { get; set; } = string.Empty;

    [Parameter]
    public decimal LeftWidthPercent { get; set; } = 50;

    /// <summary>
    /// Class for the right section (passed to inner LeftRightLayout).
    /// </summary>
    [Parameter]
    public string ClassRight { get; set; } = string.Empty;

    /// <summary>
    /// Notifies that the user has resized sections via the inner resizer.
    /// </summary>
    [Parameter]
    public EventCallback<bool> OnResized { get; set; }

    /// <summary>
    /// True only during the delay that follows a mode change; while set, it adds the transitioning
    /// class so the fade plays once.
    /// </summary>
    private bool isTransitioning;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // For example, with Class "x" this yields "adaptive-layout transitioning x" while
        // transitioning and "adaptive-layout  x", with a double space, otherwise.
        builder.AddAttribute(1, "class", "adaptive-layout " + (isTransitioning ? "transitioning" : "") + " " + Class);

        // Any mode other than Portrait falls through to the left/right layout.
        if (LayoutService.Mode == ScreenMode.Portrait)
        {
            builder.OpenComponent<miteRen.Common.UI.Shared.Layout.TopBottomLayout.TopBottomLayout>(2);
            builder.AddComponentParameter(3, "UseCustomUnits", UseCustomUnits);
            builder.AddComponentParameter(4, "TopHeight", TopHeight);
            builder.AddComponentParameter(5, "BottomHeight", BottomHeight);
            builder.AddComponentParameter(6, "BottomClass", BottomClass);
            builder.AddComponentParameter(7, "BottomSticky", BottomSticky);
            builder.AddComponentParameter(8, "Class", Class);
            builder.AddComponentParameter(9, "TopBottomPercent", TopBottomPercent);
            builder.AddComponentParameter(10, "TopClass", TopClass);
            builder.AddComponentParameter(11, "VerticalSpace", VerticalSpace);
            // In portrait the left content becomes the top section: PortraitLeftContent wins when
            // set, otherwise LeftContent is used, and if both are null nothing is rendered.
            builder.AddAttribute(12, "TopContent", (RenderFragment)(content => content.AddContent(13, PortraitLeftContent ?? LeftContent)));
            builder.AddAttribute(14, "BottomContent", (RenderFragment)(content => content.AddContent(15, PortraitRightContent ?? RightContent)));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<miteRen.Common.UI.Shared.Layout.LeftRightLayout.LeftRightLayout>(16);
            builder.AddComponentParameter(17, "ClassRight", ClassRight);
            builder.AddComponentParameter(18, "LeftWidthPercent", LeftWidthPercent);
            // Wraps the caller's callback with this component as the receiver, so resize
            // notifications from the inner layout reach the parent.
            builder.AddComponentParameter(19, "OnResized", EventCallback.Factory.Create<bool>(this, OnResized));
            builder.AddAttribute(20, "LeftContent", (RenderFragment)(content => content.AddContent(21, LandscapeLeftContent ?? LeftContent)));
            builder.AddAttribute(22, "RightContent", (RenderFragment)(content => content.AddContent(23, LandscapeRightContent ?? RightContent)));
            builder.CloseComponent();
        }

        builder.CloseElement();
        // These markup sequence numbers sit outside both branches, so they stay stable whichever
        // layout was rendered.
        builder.AddMarkupContent(24, "\r\n\r\n\r\n");
        builder.AddMarkupContent(25, LayoutStyle);
    }

    protected override void OnInitialized()
    {
        LayoutService.OnScreenModeChanged += OnScreenModeChanged;
    }

    /// <summary>
    /// Raised by the service, possibly off the renderer's thread, so InvokeAsync is used to marshal
    /// each StateHasChanged onto the component's dispatcher.
    /// </summary>
    private async void OnScreenModeChanged()
    {
        isTransitioning = true;

        await InvokeAsync(StateHasChanged);

        await Task.Delay(180);

        isTransitioning = false;

        await InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        // Detaching the handler stops the service from holding a reference to the disposed
        // component and re-rendering it on later mode changes.
        LayoutService.OnScreenModeChanged -= OnScreenModeChanged;
        GC.SuppressFinalize(this);
    }
}
