/*
 * Wraps a Telerik button by building its render tree by hand. SetupButtonClass composes one CSS
 * class string from the styling parameters at initialization, and BuildRenderTree passes that
 * string to the Telerik button along with the remaining parameters. Clicks go through
 * OnClickInternal, which can lock the button until a delayed task clears the lock. Inside the
 * button, the content is followed by an optional shortcut label, except on mobile. A captured
 * component reference lets FocusAsync reach the rendered Telerik button.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Text;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using miteRen.Common.Models;

namespace miteRen.Common.UI.Shared.Components.Buttons
{
    public class SButtonBase : ComponentBase
    {
        [Parameter]
        public string ShortcutString { get; set; } = "";

        [CascadingParameter]
        public ShortcutVisibility? Shortcut { get; set; }

        [CascadingParameter]
        public bool ShortcutAsText { get; set; }

        [Parameter]
        public bool Shadow { get; set; } = true;

        [Parameter]
        public bool Padding { get; set; } = true;

        [Parameter]
        public string FillMode { get; set; } = "solid";

        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public EventCallback<MouseEventArgs> OnClick { get; set; }

        [Parameter]
        public object? Icon { get; set; }

        [Parameter]
        public Enumerations.PosActionId? ActionId { get; set; }

        [Parameter]
        public string? IconClass { get; set; }

        [Parameter]
        public string? SpriteClass { get; set; }

        [Parameter]
        public string ButtonType { get; set; } = "button";

        [Parameter]
        public string? Title { get; set; }

        [Parameter]
        public string? Class { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Text of the button where it stands as an entry of a toolbar's overflow menu; shown
        /// when the button has no ChildContent.
        /// </summary>
        [Parameter]
        public RenderFragment? ItemTemplate { get; set; }

        [Parameter]
        public DisplayType DisplayType { get; set; }

        [Parameter]
        public bool BoldFont { get; set; }

        [Parameter]
        public bool Hidden { get; set; }

        [Parameter]
        public bool Round { get; set; }

        [Parameter]
        public int DebounceDelay { get; set; }
        /// <summary>
        /// True while a debounce is pending; BuildRenderTree passes Enabled &amp;&amp;
        /// !LockedInternal, so the button renders disabled while this is set.
        /// </summary>
        private bool LockedInternal { get; set; }
        /// <summary>
        /// Filled by the reference capture once the component has rendered; until then it is null.
        /// </summary>
        private TelerikButton? TelerikButton { get; set; }

        /// <summary>
        /// Computed in OnInitialized only, so parameter changes after the first initialization do
        /// not reach it unless SetupButtonClass runs again.
        /// </summary>
        public string? FinalClass { get; set; }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            SetupButtonClass();
        }

        protected void SetupButtonClass()
        {
            var classBuilder = new StringBuilder();

            // Subclasses supply the leading class; for example SWhiteButton with Class "big" and
            // Shadow false yields "s-white-button big s-button-without-shadow".
            if (!string.IsNullOrEmpty(GetBaseClass()))
            {
                classBuilder.Append(GetBaseClass());
            }

            if (Class != null)
            {
                classBuilder.Append($" {Class}");
            }

            if (!Shadow)
            {
                classBuilder.Append(" s-button-without-shadow");
            }

            if (BoldFont)
            {
                classBuilder.Append(" s-button-font-weight-bold");
            }

            // Only Icon or SpriteClass counts here, so a button with just IconClass does not get
            // s-icon-button, although the two checks below do count IconClass.
            if (Icon != null || SpriteClass != null)
            {
                classBuilder.Append(" s-icon-button");
            }

            // Padding is added only to text-only buttons, meaning no Icon, IconClass or
            // SpriteClass is set.
            if (Padding && Icon == null && string.IsNullOrEmpty(IconClass) && string.IsNullOrEmpty(SpriteClass))
            {
                classBuilder.Append(" s-button-padding");
            }

            // Marks buttons that show both content and some kind of icon.
            if (ChildContent != null && (Icon != null || !string.IsNullOrEmpty(IconClass) || !string.IsNullOrEmpty(SpriteClass)))
            {
                classBuilder.Append(" s-icontext-button");
            }

            if (Round)
            {
                classBuilder.Append(" s-round-button");
            }

            FinalClass = classBuilder.ToString();
        }

        public virtual string GetBaseClass()
        {
            return string.Empty;
        }

        protected Telerik.Blazor.ButtonType GetButtonType()
        {
            // Parsing ignores case, so "submit" becomes Submit, and any unrecognised text such as
            // "foo" falls back to Button.
            if (!Enum.TryParse(ButtonType, true, out Telerik.Blazor.ButtonType result))
                result = Telerik.Blazor.ButtonType.Button;
            return result;
        }

        public Task FocusAsync()
        {
            // Before the first render there is no reference, so this returns a completed task and
            // focuses nothing.
            return TelerikButton?.FocusAsync() ?? Task.CompletedTask;
        }

        private Task OnClickInternal(MouseEventArgs args)
        {
            // A DebounceDelay of zero or less skips the lock entirely.
            if (DebounceDelay > 0)
            {
                // The callback is created with this component as receiver, so the component
                // re-renders after the handler and shows the button disabled.
                LockedInternal = true;

                // The delayed task is the only place the lock is cleared, and it then asks for a
                // re-render so the button becomes enabled again.
                miteRen.Common.Helpers.TaskHelper.ExecuteTask(async _ =>
                {
                    LockedInternal = false;

                    // call StateHasChanged must be on main thread
                    await InvokeAsync(StateHasChanged);
                }, null, DebounceDelay, false);
            }
            
            // The caller's handler runs at once on every click that arrives; the lock only blocks
            // further clicks by disabling the rendered button.
            return OnClick.InvokeAsync(args);
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<TelerikButton>(0);
            __builder.AddComponentParameter(1, "Class", FinalClass);
            __builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickInternal));
            // Icon takes precedence over IconClass; SpriteClass is not passed on and only affects
            // the CSS classes.
            __builder.AddComponentParameter(3, "Icon", Icon ?? IconClass);
            __builder.AddComponentParameter(4, "FillMode", FillMode);
            __builder.AddComponentParameter(5, "Enabled", Enabled && !LockedInternal);
            __builder.AddComponentParameter(6, "ButtonType", GetButtonType());
            __builder.AddComponentParameter(7, "Title", Title);
            __builder.AddComponentParameter(8, "Visible", !Hidden);
            __builder.AddAttribute(9, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                // ChildContent wins; ItemTemplate is shown only when ChildContent is null.
                contentBuilder.AddContent(10, ChildContent ?? ItemTemplate);

                // On mobile no shortcut hint is rendered at all.
                if (miteRen.Common.UI.Helpers.MobileHelper.IsMobile)
                {
                    return;
                }

                // Text mode takes priority over the cascading visibility; a ShortcutString of "F5"
                // renders as a span reading " (F5)".
                if (ShortcutAsText && !string.IsNullOrEmpty(ShortcutString))
                {
                    contentBuilder.OpenElement(11, "span");
                    contentBuilder.AddContent(12, " (");
                    contentBuilder.AddContent(13, ShortcutString);
                    contentBuilder.AddContent(14, ")");
                    contentBuilder.CloseElement();
                }
                else if ((Shortcut?.Visible ?? false) && !string.IsNullOrEmpty(ShortcutString))
                {
                    // Reached only when the cascaded ShortcutVisibility reports Visible; a missing
                    // cascade counts as hidden.
                    contentBuilder.OpenElement(15, "div");
                    contentBuilder.AddAttribute(16, "class", "shortcut");
                    contentBuilder.AddContent(17, ShortcutString);
                    contentBuilder.CloseElement();
                }
            }));
            __builder.AddComponentReferenceCapture(18, value => TelerikButton = (TelerikButton)value);
            __builder.CloseComponent();
        }
    }
}
