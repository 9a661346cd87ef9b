/*
 * Renders one dialog as a Telerik window and reports how it closed to the cascaded
 * SDialogProvider, keyed by this instance's Id. OnInitialized makes sure both options objects
 * exist, then ConfigureInstance resolves every setting: a value on the per-instance Options wins,
 * then the cascaded GlobalDialogOptions, then a built-in default. BuildRenderTree wraps Content in
 * a CascadingValue of this instance and adds footer buttons whose clicks run DialogButtonClicked,
 * which reads the content's data, validates it and calls DismissInstance. For draggable windows, a
 * JS module enables viewport drag containment after render and clamps each new Top/Left pair. A
 * dialog action container is pushed onto the hot-key context at initialization and popped in
 * Dispose.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Toolbar;
using System.Text;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.Dialog;

/// <summary>
/// Every close path ends in Parent.DismissInstance with this Id; with no cascaded provider, closing
/// calls do nothing.
/// </summary>
public class SDialogInstance : ComponentBase, IDisposable
{
    /// <summary>
    /// Captured during rendering and null before the first render, so each Refresh call on it uses
    /// ?. and is skipped until then.
    /// </summary>
    private TelerikWindow? _dialog;
    /// <summary>
    /// Lets Dispose(bool) pop the hot-key container at most once, even if Dispose is called again.
    /// </summary>
    private bool _disposedValue;
    private List<IActionContainer> ActionContainers { get; set; } = new();
    [CascadingParameter] private SDialogProvider? Parent { get; set; } = null;
    /// <summary>
    /// Replaced by a fresh SDialogOptions in OnInitialized when nothing is cascaded, because the
    /// Set* resolvers dereference it.
    /// </summary>
    [CascadingParameter] private SDialogOptions? GlobalDialogOptions { get; set; } = null;
    [Parameter] public SDialogOptions? Options { get; set; } = null;
    /// <summary>
    /// Invoked first in Dispose, before the hot-key container is popped.
    /// </summary>
    [Parameter] public Func<Task>? OnDialogDispose { get; set; } = default!;

    [Inject] public IHotKeyContext HotKeyContext { get; set; } = default!;
    [Inject] public IActionContainerProvider ActionContainerProvider { get; set; } = default!;
    [Inject] public IJSRuntime JS { get; set; } = default!;
    [Inject] public CommonLocalizer Localizer { get; set; } = default!;
    /// <summary>
    /// These initial values hold only until ConfigureInstance runs in OnInitialized; after that
    /// they come from the options objects.
    /// </summary>
    private bool Header { get; set; } = true;
    private bool CloseButton { get; set; } = true;
    private bool IsModal { get; set; } = true;
    private bool IsDraggable { get; set; } = false;
    private bool IsResizable { get; set; } = false;
    /// <summary>
    /// Publicly settable but overwritten by every ConfigureInstance, so a direct assignment lasts
    /// only until the next SetOptions.
    /// </summary>
    public bool UseFooterBackgroundShading { get; set; } = true;
    public bool UseHeaderBackgroundShading { get; set; } = true;
    public bool FooterTopBorderRounded { get; set; } = false;
    public bool FooterBottomBorderRounded { get; set; } = false;
    /// <summary>
    /// CSS size strings passed unchanged to the window; null when neither options object supplies a
    /// non-empty value.
    /// </summary>
    public string? Width { get; set; }
    public string? MinWidth { get; set; }
    public string? MaxWidth { get; set; }
    public string? Height { get; set; }
    public string? MinHeight { get; set; }
    public string? MaxHeight { get; set; }
    public bool ShowContentBorder { get; set; } = false;
    /// <summary>
    /// Assigned by reference from an options object's FooterButtons, so this list is the same list
    /// instance that the options object holds.
    /// </summary>
    private List<SDialogButton> _dialogButtons = new();
    public List<SDialogButton> DialogButtons => _dialogButtons;
    public string? Title { get; set; } = null;
    [Parameter] public RenderFragment? TitleContent { get; set; }
    [Parameter] public RenderFragment? Content { get; set; } = null;
    [Parameter] public Guid Id { get; set; }
    [Parameter] public string? FinalClass { get; set; }
    /// <summary>
    /// Starts true so the window shows on first render; bound to the window's Visible parameter and
    /// VisibleChanged callback.
    /// </summary>
    public bool WindowVisible { get; set; } = true;
    /// <summary>
    /// Starts empty and follows the window through TopChanged/LeftChanged; clamping is skipped
    /// while either coordinate is empty or whitespace.
    /// </summary>
    private string WindowTop { get; set; } = string.Empty;
    private string WindowLeft { get; set; } = string.Empty;
    /// <summary>
    /// The "N" format gives the Guid as 32 hex digits without hyphens; the same string is the
    /// window's Id parameter and the element id passed to both JS functions.
    /// </summary>
    private string WindowElementId => $"s-dialog-{Id:N}";

    /// <summary>
    /// These two flags pair one TopChanged with one LeftChanged, so a move that reports both
    /// coordinates triggers one clamp using both fresh values.
    /// </summary>
    private bool WindowTopChangedSinceLastClamp { get; set; }
    private bool WindowLeftChangedSinceLastClamp { get; set; }
    /// <summary>
    /// Set from the JS result; while it is false, each later render tries the setup again.
    /// </summary>
    private bool WindowDragContainmentInitialized { get; set; }

    /// <summary>
    /// Shape of the object returned by clampWindowToViewport; a null return leaves the position
    /// unchanged.
    /// </summary>
    private sealed record DialogPosition(string Top, string Left);

    /// <summary>
    /// Used for WindowTitle only when no TitleContent is given and Title is non-empty.
    /// </summary>
    private static readonly RenderFragment<string> TitleFragment = title => builder =>
    {
        builder.AddContent(0, title);
    };

    /// <summary>
    /// Turns a button's Text into its ChildContent, wrapped in a div.
    /// </summary>
    private static readonly RenderFragment<string> ContentFragment = text => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddContent(1, text);
        builder.CloseElement();
    };

    /// <summary>
    /// For example, on desktop with FinalClass "wide" this returns "desktop wide";
    /// ConfigureInstance may already have appended s-dialog-white-titlebar to FinalClass.
    /// </summary>
    private string GetClass()
    {
        var sb = new StringBuilder();
        if (MobileHelper.IsMobile)
        {
            sb.Append("mobile");
        }
        else
        {
            sb.Append("desktop");
        }

        if (!string.IsNullOrEmpty(FinalClass))
        {
            sb.Append($" {FinalClass}");
        }

        return sb.ToString();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Both options objects must be non-null before ConfigureInstance, because every Set*
        // resolver reads them.
        GlobalDialogOptions ??= new SDialogOptions(Localizer);
        Options ??= new SDialogOptions(Localizer);
        ConfigureInstance();
        //setup hotkeycontainer
        if (ActionContainers != null)
        {
            // The container gets this instance as its context before it is pushed, so its actions
            // act on this dialog; Dispose(bool) pops it.
            var container = ActionContainerProvider.GetActionContainer(PosActionGroupId.Dialog);
            if (container != null)
            {
                container.SetContext(this);
                HotKeyContext.Push(container);
            }
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Runs the JS setup once per instance and only for a visible, draggable window.
        if (WindowDragContainmentInitialized || !IsDraggable || !WindowVisible)
        {
            return;
        }

        // The module is imported for this call only and disposed by await using when the method
        // returns.
        await using IJSObjectReference module =
            await JS.InvokeAsync<IJSObjectReference>("import", "./_content/miteRen.Common.UI/js/dialogInterop.js?v=3");
        WindowDragContainmentInitialized =
            await module.InvokeAsync<bool>("enableViewportDragContainment", WindowElementId);
    }

    /// <summary>
    /// Called by the window when it hides itself, through its close action or an overlay click, and
    /// reports that close as a plain Cancel.
    /// </summary>
    private void VisibleChangedHandler(bool currVisible)
    {
        WindowVisible = currVisible;
        if (!WindowVisible)
        {
            Parent?.DismissInstance(Id, SDialogResult.Cancel());
        }
    }

    /// <summary>
    /// Each coordinate setter marks its flag and tries the clamp; the clamp runs only after both
    /// flags are set.
    /// </summary>
    private async Task WindowTopChanged(string top)
    {
        WindowTop = top;
        WindowTopChangedSinceLastClamp = true;
        await TryClampWindowToViewport();
    }

    private async Task WindowLeftChanged(string left)
    {
        WindowLeft = left;
        WindowLeftChangedSinceLastClamp = true;
        await TryClampWindowToViewport();
    }

    /// <summary>
    /// Trace: TopChanged("120px") sets the top flag and returns here; LeftChanged("40px") sets the
    /// left flag, both flags are reset, and the JS clamp receives ("120px", "40px").
    /// </summary>
    private async Task TryClampWindowToViewport()
    {
        if (!WindowTopChangedSinceLastClamp || !WindowLeftChangedSinceLastClamp)
        {
            return;
        }

        // The flags are reset before the checks below, so a pair that is skipped does not carry
        // over into the next move.
        WindowTopChangedSinceLastClamp = false;
        WindowLeftChangedSinceLastClamp = false;

        if (!IsDraggable || !WindowVisible || string.IsNullOrWhiteSpace(WindowTop) ||
            string.IsNullOrWhiteSpace(WindowLeft))
        {
            return;
        }

        await using IJSObjectReference module =
            await JS.InvokeAsync<IJSObjectReference>("import",
                "./_content/miteRen.Common.UI/js/dialogInterop.js?v=3");
        DialogPosition? clampedPosition =
            await module.InvokeAsync<DialogPosition?>("clampWindowToViewport", WindowElementId, WindowTop,
                WindowLeft);

        if (clampedPosition != null)
        {
            WindowTop = clampedPosition.Top;
            WindowLeft = clampedPosition.Left;
            // The clamped values are written to the fields and the window is asked to re-render
            // with them.
            _dialog?.Refresh();
        }
    }


    /// <summary>
    /// Only the first submit button in list order is run; when there is none, the call completes at
    /// once.
    /// </summary>
    public Task ExecuteSubmitButton()
    {
        var submitBtn = DialogButtons.FirstOrDefault(f => f.IsSubmitButton());
        if (submitBtn != null)
        {
            return DialogButtonClicked(submitBtn);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The order here matters. The pre-action runs first, then the content data is read, then
    /// validation runs (not for Cancel), then the custom action, then the close. A failed validation
    /// returns before the custom action and the close. A button that is neither a submit nor a
    /// Cancel button (a further way to save) closes as cancelled with its data and button.
    /// </summary>
    public async Task DialogButtonClicked(SDialogButton btnId)
    {
        // If there is no provider or no reference for this Id, the click does nothing, not even
        // the pre-action.
        var dialogRef = Parent?.GetDialogReference(Id);

        if (dialogRef != null)
        {
            // allow special on invoked restart settings etc.
            if (btnId.BeforeResultCustomAction != null)
            {
                await btnId.BeforeResultCustomAction();
            }

            // Stays null when the content does not implement IComponentDataProvider; the close
            // still happens with a null result.
            object? result = null;
            if (dialogRef.DialogContentInstance is IComponentDataProvider provider)
            {
                result = await provider.GetComponentData();
            }

            // For a third button with PreventSubmit not true, otherButton is true, so it is
            // validated and closed with the three-argument result; with PreventSubmit true it
            // skips validation and closes through SDialogResult.Ok.
            bool otherButton = !btnId.IsSubmitButton() && !btnId.IsCancelButton() && btnId.PreventSubmit != true;

            //Validate component for a submit button and for the other closing buttons
            if (btnId.IsSubmitButton() || otherButton)
            {
                // Content that does not implement IComponentDataValidator is never blocked by
                // validation.
                if (dialogRef.DialogContentInstance is IComponentDataValidator validator)
                {
                    if (!await validator.IsValid())
                    {
                        return;
                    }
                }
            }

            if (btnId.CustomAction != null)
            {
                await btnId.CustomAction();
            }

            // With PreventClose set, the custom action still runs, but the data read above is
            // discarded and the window stays open.
            if (!btnId.PreventClose)
            {
                // WindowVisible is cleared here directly, not through VisibleChangedHandler, so a
                // button close is reported with its button rather than as a plain Cancel.
                WindowVisible = false;
                Close(otherButton ? new SDialogResult(result, result?.GetType(), true, btnId) : SDialogResult.Ok(result, btnId));
            }
        }
    }

    #region Rendering

    /// <summary>
    /// Sequence numbers are fixed literals that the render diff uses to match frames; keep them
    /// constant and unique when adding attributes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddComponentParameter(1, "Visible", WindowVisible);
        builder.AddComponentParameter(2, "Id", WindowElementId);
        builder.AddComponentParameter(3, "Class", GetClass());
        builder.AddComponentParameter(4, "MinWidth", MinWidth);
        builder.AddComponentParameter(5, "Width", Width);
        builder.AddComponentParameter(6, "MaxWidth", MaxWidth);
        builder.AddComponentParameter(7, "MinHeight", MinHeight);
        builder.AddComponentParameter(8, "Height", Height);
        builder.AddComponentParameter(9, "MaxHeight", MaxHeight);
        builder.AddComponentParameter(10, "Modal", IsModal);
        builder.AddComponentParameter(11, "Resizable", IsResizable);
        builder.AddComponentParameter(12, "Draggable", IsDraggable);
        builder.AddComponentParameter(13, "Top", WindowTop);
        // Window moves flow back into WindowTop/WindowLeft, which are passed back as Top/Left on
        // the next render.
        builder.AddComponentParameter(14, "TopChanged", EventCallback.Factory.Create<string>(this, WindowTopChanged));
        builder.AddComponentParameter(15, "Left", WindowLeft);
        builder.AddComponentParameter(16, "LeftChanged", EventCallback.Factory.Create<string>(this, WindowLeftChanged));
        builder.AddComponentParameter(17, "VisibleChanged", EventCallback.Factory.Create<bool>(this, VisibleChangedHandler));
        // TitleContent takes precedence, then a non-empty Title; otherwise no title is passed.
        builder.AddComponentParameter(18, "WindowTitle",
            TitleContent ?? (string.IsNullOrEmpty(Title) ? null : TitleFragment(Title)));
        // Overlay clicks close only non-modal windows, and such a close arrives as VisibleChanged
        // false, which is a Cancel.
        builder.AddComponentParameter(19, "CloseOnOverlayClick", !IsModal);
        builder.AddAttribute(20, "WindowActions", (RenderFragment)(actionsBuilder =>
        {
            // The close action appears only when CloseButton resolved to true, and
            // ConfigureInstance forces it false when the header is hidden.
            if (CloseButton)
            {
                actionsBuilder.OpenComponent<WindowAction>(21);
                actionsBuilder.AddComponentParameter(22, "Name", "Close");
                actionsBuilder.CloseComponent();
            }
        }));
        builder.AddAttribute(23, "WindowContent", (RenderFragment)BuildWindowContent);
        // Sequence 46 sits after the numbers used inside the content fragments, so no frame
        // numbers collide.
        builder.AddComponentReferenceCapture(46, value => _dialog = (TelerikWindow)value);
        builder.CloseComponent();
        // Supplies the rule for the toolbar-dialog class that the footer SToolbar receives.
        builder.AddMarkupContent(48,
            "<style>\r\n    .toolbar-dialog {\r\n        height: 100%;\r\n        padding-right: 1px !important;\r\n    }\r\n</style>");
    }

    private void BuildWindowContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "s-dialog-instance-content-container");
        // The key handler sits on the container, so keyups from both the content and the footer
        // reach it.
        builder.AddAttribute(26, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, KeyHandlerNtb));

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", GetContentBorderClass());
        // Cascades this instance so components in Content can call Close, Cancel, SetTitle or
        // SetOptions on their own dialog.
        builder.OpenComponent<CascadingValue<SDialogInstance>>(29);
        builder.AddComponentParameter(30, "Value", this);
        builder.AddComponentParameter(31, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddContent(32, Content);
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "s-dialog-instance-footer");
        builder.OpenComponent<SToolbar>(36);
        builder.AddComponentParameter(37, "BaseClass", GetBaseFooterToolbarClass());
        builder.AddComponentParameter(38, "Class", "toolbar-dialog");
        builder.AddComponentParameter(39, "TopBorderRounded", FooterTopBorderRounded);
        builder.AddComponentParameter(40, "BottomBorderRounded", FooterBottomBorderRounded);
        builder.AddComponentParameter(41, "ChildContent", (RenderFragment)BuildFooterButtons);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void BuildFooterButtons(RenderTreeBuilder builder)
    {
        // The spacer comes before the buttons, so they line up after it in list order.
        builder.OpenComponent<ToolBarSpacer>(42);
        builder.CloseComponent();

        foreach (var btn in _dialogButtons)
        {
            // DynamicComponent lets each button pick its component type from ButtonType while the
            // parameters stay the same.
            builder.OpenComponent<DynamicComponent>(43);
            builder.AddComponentParameter(44, "Type", GetButtonComponentType(btn));
            builder.AddComponentParameter(45, "Parameters", GetButtonParameters(btn));
            builder.CloseComponent();
        }
    }

    private static Type GetButtonComponentType(SDialogButton btn)
    {
        // Any ButtonType not listed here, including future values, renders as the white button.
        return btn.ButtonType switch
        {
            SDialogButtonType.btnPrimary => typeof(SPrimaryToolBarButton),
            SDialogButtonType.btnRed => typeof(SRedToolBarButton),
            SDialogButtonType.btnGreen => typeof(SGreenToolBarButton),
            _ => typeof(SWhiteToolBarButton)
        };
    }

    private IDictionary<string, object> GetButtonParameters(SDialogButton btn)
    {
        var parameters = new Dictionary<string, object>();
        // Submit and Cancel buttons are tagged with the Confirm and Cancel action ids; other
        // buttons get no ActionId.
        if (btn.IsSubmitButton())
        {
            parameters.Add("ActionId", PosActionId.Confirm);
        }
        else if (btn.IsCancelButton())
        {
            parameters.Add("ActionId", PosActionId.Cancel);
        }

        parameters.Add("Enabled", btn.Enabled);
        parameters.Add("Overflow", btn.Overflow);
        if (!string.IsNullOrEmpty(btn.Icon))
        {
            parameters.Add("Icon", btn.Icon);
        }

        if (!string.IsNullOrEmpty(btn.IconClass))
        {
            parameters.Add("IconClass", btn.IconClass);
        }

        // When Class is null or empty but MinWidth is set, the value is a space followed by the
        // min-width style.
        if (!string.IsNullOrEmpty(btn.Class) || btn.MinWidth != 0)
        {
            parameters.Add("Class", btn.Class + " " + btn.GetMinWidthStyle());
        }

        // Each button's click goes back to DialogButtonClicked with that same button object.
        parameters.Add("OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(btn, async () => await DialogButtonClicked(btn)));
        parameters.Add("FillMode", btn.GetButtonFillMode());
        parameters.Add("Shadow", btn.Shadow);
        parameters.Add("BoldFont", btn.BoldFont);
        if (!string.IsNullOrEmpty(btn.Text))
        {
            parameters.Add("ChildContent", ContentFragment(btn.Text));
        }

        return parameters;
    }

    #endregion

    #region Helper

    /// <summary>
    /// Background shading selects the gray footer toolbar; without it the footer is white.
    /// </summary>
    private string GetBaseFooterToolbarClass()
    {
        if (!UseFooterBackgroundShading)
        {
            return "s-toolbar-white";
        }

        return "s-toolbar-gray";
    }

    /// <summary>
    /// Chooses the bordered or plain content class from ShowContentBorder.
    /// </summary>
    private string GetContentBorderClass()
    {
        if (!ShowContentBorder)
        {
            return "s-dialog-instance-content-main";
        }

        return "s-dialog-instance-content-main-bordered";
    }

    /// <summary>
    /// Title is resolved before the header check so that a hidden header clears it, together with
    /// TitleContent and the close button.
    /// </summary>
    private void ConfigureInstance()
    {
        Width = SetWidth();
        MinWidth = SetMinWidth();
        MaxWidth = SetMaxWidth();
        Height = SetHeight();
        MinHeight = SetMinHeight();
        MaxHeight = SetMaxHeight();
        Header = SetShowHeader();
        CloseButton = SetCloseButton();
        IsModal = SetIsModal();
        IsDraggable = SetIsDraggable();
        ShowContentBorder = SetShowContentBorder();
        UseFooterBackgroundShading = SetUseFooterBackgroundShading();
        UseHeaderBackgroundShading = SetUseHeaderBackgroundShading();
        FooterBottomBorderRounded = SetFooterBottomBorderRounded();
        FooterTopBorderRounded = SetFooterTopBorderRounded();
        Title = SetupTitle();
        if (!Header)
        {
            TitleContent = null;
            Title = null;
            CloseButton = false;
        }

        SetupDialogFooterButtons();

        // A white title bar is expressed only as the extra class s-dialog-white-titlebar added to
        // FinalClass.
        if (!UseHeaderBackgroundShading)
        {
            if (!string.IsNullOrEmpty(FinalClass))
            {
                FinalClass += " s-dialog-white-titlebar";
            }
            else
            {
                FinalClass = "s-dialog-white-titlebar";
            }
        }
    }

    /// <summary>
    /// Only the per-instance options are replaced; GlobalDialogOptions stays as cascaded, and every
    /// resolved setting is recomputed.
    /// </summary>
    public void SetOptions(SDialogOptions options)
    {
        Options = options;
        ConfigureInstance();
        _dialog?.Refresh();
    }

    /// <summary>
    /// A title set here lasts until the next ConfigureInstance, which resolves Title again from the
    /// options.
    /// </summary>
    public void SetTitle(string title)
    {
        Title = title;
        _dialog?.Refresh();
    }

    /// <summary>
    /// The per-instance string wins when it is non-empty; for example, Options.Width "" and a
    /// global "600px" give "600px", and empty on both gives null. The other size resolvers below
    /// follow the same rule.
    /// </summary>
    private string? SetWidth()
    {
        if (!string.IsNullOrEmpty(Options.Width))
        {
            return Options.Width;
        }

        if (!string.IsNullOrEmpty(GlobalDialogOptions.Width))
        {
            return GlobalDialogOptions.Width;
        }

        return null;
    }

    private string? SetMinWidth()
    {
        if (!string.IsNullOrEmpty(Options.MinWidth))
        {
            return Options.MinWidth;
        }

        if (!string.IsNullOrEmpty(GlobalDialogOptions.MinWidth))
        {
            return GlobalDialogOptions.MinWidth;
        }

        return null;
    }

    private string? SetMaxWidth()
    {
        if (!string.IsNullOrEmpty(Options.MaxWidth))
        {
            return Options.MaxWidth;
        }

        if (!string.IsNullOrEmpty(GlobalDialogOptions.MaxWidth))
        {
            return GlobalDialogOptions.MaxWidth;
        }

        return null;
    }

    private string? SetHeight()
    {
        if (!string.IsNullOrEmpty(Options.Height))
        {
            return Options.Height;
        }

        if (!string.IsNullOrEmpty(GlobalDialogOptions.Height))
        {
            return GlobalDialogOptions.Height;
        }

        return null;
    }

    private string? SetMinHeight()
    {
        if (!string.IsNullOrEmpty(Options.MinHeight))
        {
            return Options.MinHeight;
        }

        if (!string.IsNullOrEmpty(GlobalDialogOptions.MinHeight))
        {
            return GlobalDialogOptions.MinHeight;
        }

        return null;
    }

    private string? SetMaxHeight()
    {
        if (!string.IsNullOrEmpty(Options.MaxHeight))
        {
            return Options.MaxHeight;
        }

        if (!string.IsNullOrEmpty(GlobalDialogOptions.MaxHeight))
        {
            return GlobalDialogOptions.MaxHeight;
        }

        return null;
    }

    /// <summary>
    /// For nullable bools, any non-null per-instance value wins, even false; for example,
    /// Options.Header false with a global true hides the header. The default here is true, while
    /// the resolvers below default to false.
    /// </summary>
    private bool SetShowHeader()
    {
        if (Options!.Header != null)
        {
            return Options.Header.Value;
        }

        if (GlobalDialogOptions!.Header != null)
        {
            return GlobalDialogOptions.Header.Value;
        }

        return true;
    }

    /// <summary>
    /// Returns an empty string rather than null when neither object sets a title, so no WindowTitle
    /// is rendered.
    /// </summary>
    private string SetupTitle()
    {
        if (!string.IsNullOrEmpty(Options.Title))
        {
            return Options.Title;
        }
        else if (!string.IsNullOrEmpty(GlobalDialogOptions.Title))
        {
            return GlobalDialogOptions.Title;
        }

        return string.Empty;
    }

    private bool SetFooterTopBorderRounded()
    {
        if (Options!.FooterTopBorderRounded != null)
        {
            return Options.FooterTopBorderRounded.Value;
        }

        if (GlobalDialogOptions!.FooterTopBorderRounded != null)
        {
            return GlobalDialogOptions!.FooterTopBorderRounded.Value;
        }

        return false;
    }

    private bool SetFooterBottomBorderRounded()
    {
        if (Options!.FooterBottomBorderRounded != null)
        {
            return Options.FooterBottomBorderRounded.Value;
        }

        if (GlobalDialogOptions!.FooterBottomBorderRounded != null)
        {
            return GlobalDialogOptions!.FooterBottomBorderRounded.Value;
        }

        return false;
    }

    private bool SetShowContentBorder()
    {
        if (Options!.ShowContentBorder != null)
        {
            return Options.ShowContentBorder.Value;
        }

        if (GlobalDialogOptions!.ShowContentBorder != null)
        {
            return GlobalDialogOptions!.ShowContentBorder.Value;
        }

        return false;
    }

    private bool SetUseFooterBackgroundShading()
    {
        if (Options!.UseFooterBackgroundShading != null)
        {
            return Options.UseFooterBackgroundShading.Value;
        }

        if (GlobalDialogOptions!.UseFooterBackgroundShading != null)
        {
            return GlobalDialogOptions!.UseFooterBackgroundShading.Value;
        }

        return false;
    }

    private bool SetUseHeaderBackgroundShading()
    {
        if (Options!.UseHeaderBackgroundShading != null)
        {
            return Options.UseHeaderBackgroundShading.Value;
        }

        if (GlobalDialogOptions!.UseHeaderBackgroundShading != null)
        {
            return GlobalDialogOptions!.UseHeaderBackgroundShading.Value;
        }

        return false;
    }

    /// <summary>
    /// Falls back to false, so the close action appears only when an options object sets
    /// CloseButton to true.
    /// </summary>
    private bool SetCloseButton()
    {
        if (Options!.CloseButton != null)
        {
            return Options.CloseButton.Value;
        }

        if (GlobalDialogOptions!.CloseButton != null)
        {
            return GlobalDialogOptions!.CloseButton.Value;
        }

        return false;
    }

    /// <summary>
    /// The default false makes the window non-modal, which in turn enables CloseOnOverlayClick.
    /// </summary>
    private bool SetIsModal()
    {
        if (Options!.IsModal != null)
        {
            return Options.IsModal.Value;
        }

        if (GlobalDialogOptions!.IsModal != null)
        {
            return GlobalDialogOptions!.IsModal.Value;
        }

        return false;
    }

    private bool SetIsDraggable()
    {
        if (Options!.IsDraggable != null)
        {
            return Options.IsDraggable.Value;
        }

        if (GlobalDialogOptions!.IsDraggable != null)
        {
            return GlobalDialogOptions.IsDraggable.Value;
        }

        return false;
    }

    /// <summary>
    /// A non-empty per-instance list replaces the global list completely; the two lists are never
    /// merged.
    /// </summary>
    private void SetupDialogFooterButtons()
    {
        _dialogButtons = new();
        if (Options.FooterButtons.Count != 0)
        {
            _dialogButtons = Options.FooterButtons;
        }
        else if (GlobalDialogOptions.FooterButtons.Count != 0)
        {
            _dialogButtons = GlobalDialogOptions.FooterButtons;
        }
    }

    /// <summary>
    /// With true, VisibleChangedHandler only reassigns WindowVisible; the dismissal path runs only
    /// for false.
    /// </summary>
    public void Show()
    {
        WindowVisible = true;
        VisibleChangedHandler(WindowVisible);
    }

    #endregion

    #region Handler

    /// <summary>
    /// EnterConfirms must be exactly true because it is nullable; F9 or Enter, read from
    /// KeyboardEventArgs.Code, clicks every submit button in list order.
    /// </summary>
    private async Task KeyHandlerNtb(KeyboardEventArgs e)
    {
        //on enter key pressed confirm button
        if (Options.EnterConfirms == true && e.Code != null)
        {
            if (e.Code.Equals("F9") || e.Code.Equals("Enter"))
            {
                foreach (var button in DialogButtons)
                {
                    if (button.IsSubmitButton())
                    {
                        await DialogButtonClicked(button);
                    }
                }
            }
        }
    }

    #endregion

    #region Instance Methods

    /// <summary>
    /// Closes as Ok with a null value and no button.
    /// </summary>
    public void Close()
    {
        Close(SDialogResult.Ok<object?>(null));
    }

    public void Close(SDialogResult dialogResult)
    {
        Parent?.DismissInstance(Id, dialogResult);
    }

    /// <summary>
    /// Wraps any value in an Ok result; use Close(SDialogResult) to report a cancel or attach a
    /// button.
    /// </summary>
    public void Close<T>(T returnValue)
    {
        var dr = SDialogResult.Ok(returnValue);
        Parent?.DismissInstance(Id, dr);
    }

    public void Cancel()
    {
        Close(SDialogResult.Cancel());
    }

    /// <summary>
    /// Delegates to the provider's DismissAll rather than closing only this instance.
    /// </summary>
    public void CancelAll()
    {
        Parent?.DismissAll();
    }

    public void Refresh()
    {
        Parent?.Refresh();
    }

    #endregion

    #region IDisposable

    /// <summary>
    /// The OnDialogDispose callback runs before the hot-key container is popped.
    /// </summary>
    public void Dispose()
    {
        OnDialogDispose?.Invoke();
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
        
    }

    /// <summary>
    /// The hot-key pop happens only on the disposing path and is guarded by _disposedValue.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                //remove container
                HotKeyContext.Pop();
            }

            _disposedValue = true;
        }
    }

    #endregion
}
