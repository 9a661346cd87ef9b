/*
 * Hosts a stack of dialog frames inside one backdrop element and renders every frame, hiding all
 * but the last with display:none so only the top dialog is seen. Show, Hide and
 * SetParametersAndOptions run their work through InvokeAsync on the renderer's context. Show
 * pushes a frame and sets its IsShown flag after a short delay, and Hide clears that flag and
 * removes the frame about 300 ms later. Each frame's content receives this component as a
 * cascading value, and the public Parameters, Options and Context read from the top frame. Footer
 * button clicks go through OnFooterButtonClick, which can cancel through the injected service, run
 * custom actions, run validators, or hand the button to the frame context's SetResult.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using System.Text;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Shared.Components.Buttons;

namespace miteRen.Common.UI.Shared.Components.Dialog
{
    public class SFlexibleDialog : ComponentBase
    {
        /// <summary>
        /// Emitted after the host element on every render. It removes padding from content that
        /// uses sections, gives each section its own padding, and draws a divider under every
        /// section except the last.
        /// </summary>
        private const string ContentSectionStyles =
            "<style>\r\n" +
            "    .dialog-host .flexible-dialog-container .flexible-dialog-content.flexible-dialog-content-sections {\r\n" +
            "        padding: 0;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .dialog-host .flexible-dialog-container .flexible-dialog-content-section {\r\n" +
            "        padding: 16px;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .dialog-host .flexible-dialog-container .flexible-dialog-content-section:not(:last-child) {\r\n" +
            "        border-bottom: 1px solid #e6e6e6;\r\n" +
            "    }\r\n" +
            "</style>";

        [Inject]
        FlexibleDialogService DialogService { get; set; } = default!;

        [Parameter]
        public RenderFragment? HeaderContent { get; set; }

        /// <summary>
        /// These three read from the top frame, so with no frames open they return null despite
        /// their non-nullable types.
        /// </summary>
        public SDialogParameters Parameters => CurrentFrame?.Parameters!;

        public SDialogOptions Options => CurrentFrame?.Options!;

        public FlexibleDialogContext Context => CurrentFrame?.Context!;

        private bool IsVisible { get; set; } = false;

        /// <summary>
        /// A frame stays in the list during its 300 ms removal delay, so this remains true until
        /// RemoveAfterAnimation has removed the last frame.
        /// </summary>
        public bool IsBusy => IsVisible || DialogFrames.Count > 0;

        /// <summary>
        /// The last entry is the active dialog. The list is changed only inside InvokeAsync
        /// callbacks, so edits and renders do not overlap.
        /// </summary>
        private readonly List<FlexibleDialogFrame> DialogFrames = new();

        private FlexibleDialogFrame? CurrentFrame => DialogFrames.LastOrDefault();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", GetHostClass());
            builder.AddAttribute(2, "style", GetHostStyle());
            // The handler closes the top frame's dialog. Each container below stops click
            // propagation, so only clicks on the bare backdrop reach it.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackdropClick));

            foreach (FlexibleDialogFrame frame in DialogFrames)
            {
                builder.OpenElement(4, "div");
                // Keying by frame reference keeps a lower frame's rendered components intact when
                // frames above it are pushed or popped.
                builder.SetKey(frame);
                builder.AddAttribute(5, "class", GetContainerClass(frame));
                builder.AddAttribute(6, "style", GetContainerStyle(frame));
                builder.AddEventStopPropagationAttribute(7, "onclick", true);

                builder.OpenComponent<CascadingValue<SFlexibleDialog>>(8);
                builder.AddComponentParameter(9, "Value", this);
                builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(frameBuilder => BuildFrameContent(frameBuilder, frame)));
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(11, ContentSectionStyles);
        }

        private void BuildFrameContent(RenderTreeBuilder builder, FlexibleDialogFrame frame)
        {
            // The header is shown unless Header is explicitly false, so null Options or a null
            // Header both show it.
            if (frame.Options?.Header != false)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "flexible-dialog-header");

                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "flexible-dialog-header-back");

                // The back arrow appears only from step 1 onward, and a missing context counts as
                // step 0.
                if ((frame.Context?.GetDialogStep() ?? 0) > 0)
                {
                    builder.OpenElement(4, "img");
                    builder.AddAttribute(5, "class", "dialog-navigation-button");
                    builder.AddAttribute(6, "src", "_content/miteRen.Common.UI/ico/left.svg");
                    builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackClicked));
                    builder.CloseElement();
                }

                builder.CloseElement();

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "flexible-dialog-header-title");
                builder.AddAttribute(10, "style", GetFontWeightStyle(frame));

                // When the HeaderContent parameter is set, it replaces the Title of every stacked
                // frame, not only the top one.
                if (HeaderContent != null)
                {
                    builder.AddContent(11, HeaderContent);
                }
                else
                {
                    builder.AddContent(12, frame.Options?.Title);
                }

                builder.CloseElement();

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "flexible-dialog-header-next");
                builder.OpenElement(15, "img");
                builder.AddAttribute(16, "class", "dialog-navigation-button");
                builder.AddAttribute(17, "src", "_content/miteRen.Common.UI/ico/close-gray.svg");
                // The close icon reuses the backdrop handler, which closes the top frame's
                // context. This matches the rendered frame because all others are hidden.
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackdropClick));
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", GetContentClass(frame));
            builder.AddAttribute(21, "style", "background-color: " + (frame.Options?.BackgroundColor ?? "#FFFFFF"));
            builder.AddContent(22, frame.Content);
            builder.CloseElement();

            // The footer is skipped while Options is null, which is the case right after Show.
            // With options set, it is skipped only when HideDefaultFooterButtons is true and
            // FooterButtons is null or empty. For example, true with zero buttons gives no footer,
            // and true with one button still renders the footer.
            if (frame.Options != null && (frame.Options.HideDefaultFooterButtons != true || frame.Options.FooterButtons?.Count > 0))
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "flexible-dialog-footer");
                builder.AddAttribute(25, "style", "background-color: " + (frame.Options?.BackgroundColor ?? "#FFFFFF"));

                foreach (SDialogButton button in frame.Options?.FooterButtons ?? Enumerable.Empty<SDialogButton>())
                {
                    // The region gives each iteration its own sequence-number space, because
                    // AddFooterButton reuses sequence numbers 0 to 4 for every button. Button
                    // types not handled by the switch render nothing.
                    builder.OpenRegion(26);

                    switch (button.ButtonType)
                    {
                        case SDialogButtonType.btnPrimary:
                            AddFooterButton<SPrimaryButton>(builder, frame, button);
                            break;
                        case SDialogButtonType.btnWhite:
                            AddFooterButton<SWhiteButton>(builder, frame, button);
                            break;
                        case SDialogButtonType.btnGreen:
                            AddFooterButton<SGreenButton>(builder, frame, button);
                            break;
                        case SDialogButtonType.btnRed:
                            AddFooterButton<SRedButton>(builder, frame, button);
                            break;
                    }

                    builder.CloseRegion();
                }

                builder.CloseElement();
            }
        }

        private void AddFooterButton<TButton>(RenderTreeBuilder builder, FlexibleDialogFrame frame, SDialogButton button) where TButton : IComponent
        {
            builder.OpenComponent<TButton>(0);
            builder.AddComponentParameter(1, "Class", button.Class);
            builder.AddComponentParameter(2, "Enabled", button.Enabled);
            // The lambda captures this frame and button, so a later click is checked against the
            // frame that rendered the button.
            builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnFooterButtonClick(frame, button)));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, button.Text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// The frame is first rendered with IsShown false, so its container lacks the show class.
        /// Yielding and waiting 75 ms lets that state reach the page before the flag flips to true.
        /// The returned task completes only after the second render. Until SetParametersAndOptions
        /// runs, the frame has no options, so it shows an untitled header and no footer.
        /// </summary>
        internal Task Show(RenderFragment content, FlexibleDialogContext context)
        {
            return InvokeAsync(async () =>
            {
                FlexibleDialogFrame frame = new FlexibleDialogFrame
                {
                    Content = content,
                    Context = context
                };

                DialogFrames.Add(frame);
                IsVisible = true;

                StateHasChanged();

                await Task.Yield();
                await Task.Delay(75);

                frame.IsShown = true;
                StateHasChanged();
            });
        }

        internal Task Hide(FlexibleDialogContext? context = null)
        {
            return InvokeAsync(() =>
            {
                // With no context the top frame is hidden. Otherwise the frame whose context is
                // the same instance is hidden, and an unknown context does nothing.
                FlexibleDialogFrame? frame = context == null
                    ? CurrentFrame
                    : DialogFrames.FirstOrDefault(item => ReferenceEquals(item.Context, context));

                if (frame == null)
                {
                    return;
                }

                frame.IsShown = false;
                StateHasChanged();
                // This is not awaited, so the returned task finishes while the frame is still in
                // the list with IsShown false.
                RemoveAfterAnimation(frame);
            });
        }

        /// <summary>
        /// After the delay the frame is removed on the renderer's context. IsVisible is reset only
        /// when the stack becomes empty, which hides the host through GetHostStyle and
        /// GetHostClass.
        /// </summary>
        private async Task RemoveAfterAnimation(FlexibleDialogFrame frame)
        {
            await Task.Delay(300);

            await InvokeAsync(() =>
            {
                DialogFrames.Remove(frame);

                if (DialogFrames.Count == 0)
                {
                    IsVisible = false;
                }

                StateHasChanged();
            });
        }

        internal Task SetParametersAndOptions(SDialogParameters parameters, SDialogOptions options, FlexibleDialogContext context)
        {
            return InvokeAsync(() =>
            {
                // If no frame holds this exact context instance, the top frame is updated instead,
                // and its context is replaced with the given one.
                FlexibleDialogFrame? frame = DialogFrames.FirstOrDefault(item => ReferenceEquals(item.Context, context)) ?? CurrentFrame;

                if (frame == null)
                {
                    return;
                }

                frame.Parameters = parameters;
                frame.Options = options;
                frame.Context = context;

                StateHasChanged();
            });
        }

        private Task OnBackdropClick()
        {
            // If the top frame or its Close delegate is missing, a completed task is returned and
            // nothing closes.
            return Context?.Close?.Invoke() ?? Task.CompletedTask;
        }

        private void OnBackClicked()
        {
            Context?.OnBackPressed?.Invoke();
        }

        /// <summary>
        /// Checks run in a fixed order: a stale frame is ignored, Cancel defers to the service, and
        /// CustomAction replaces everything after it. BeforeResultCustomAction runs and then
        /// processing continues, submit buttons must pass validation, and PreventClose stops before
        /// the result. Example: a submit button with BeforeResultCustomAction and a failing
        /// validator runs the action, fails validation and never calls SetResult.
        /// </summary>
        private async Task OnFooterButtonClick(FlexibleDialogFrame frame, SDialogButton button)
        {
            // Clicks that belong to a frame beneath the top one are ignored.
            if (!ReferenceEquals(frame, CurrentFrame))
            {
                return;
            }

            if (button.ButtonId == SDialogButtonId.btnCancel)
            {
                await DialogService.Cancel();

                return;
            }

            if (button.CustomAction != null)
            {
                await button.CustomAction();

                return;
            }

            if (button.BeforeResultCustomAction != null)
            {
                await button.BeforeResultCustomAction();
            }

            // Validation applies only to buttons for which IsSubmitButton returns true, and the
            // button is validated against its own frame's context.
            if (button.IsSubmitButton() && !await AreContentsValid(frame.Context))
            {
                return;
            }

            if (button.PreventClose)
            {
                return;
            }

            if (frame.Context?.SetResult != null)
            {
                await frame.Context.SetResult(button);
            }
        }

        private string GetHostClass()
        {
            StringBuilder builder = new StringBuilder("dialog-host");

            if (IsVisible)
            {
                builder.Append(" show");
            }

            return builder.ToString();
        }

        private string GetContainerClass(FlexibleDialogFrame frame)
        {
            StringBuilder builder = new StringBuilder("flexible-dialog-container");

            if (frame.IsShown)
            {
                builder.Append(" show");
            }

            return builder.ToString();
        }

        /// <summary>
        /// A null context, or no validators at all, counts as valid. ComponentInstance is consulted
        /// only when ComponentInstances yields no validator. The loop stops at the first invalid
        /// result, so later validators are not called.
        /// </summary>
        private static async Task<bool> AreContentsValid(FlexibleDialogContext? context)
        {
            if (context == null)
            {
                return true;
            }

            var validators = context.ComponentInstances.OfType<IComponentDataValidator>().ToList();

            if (validators.Count == 0 && context.ComponentInstance is IComponentDataValidator validator)
            {
                validators.Add(validator);
            }

            foreach (var item in validators)
            {
                if (!await item.IsValid())
                {
                    return false;
                }
            }

            return true;
        }

        private static string GetContentClass(FlexibleDialogFrame frame)
        {
            StringBuilder classBuilder = new StringBuilder("flexible-dialog-content");

            if (frame.Context?.UsesContentSections == true)
            {
                classBuilder.Append(" flexible-dialog-content-sections");
            }

            if (!string.IsNullOrWhiteSpace(frame.Options?.FinalClass))
            {
                // FinalClass is appended after the built-in classes, separated by a space.
                classBuilder.Append($" {frame.Options.FinalClass}");
            }

            return classBuilder.ToString();
        }

        private string GetContainerStyle(FlexibleDialogFrame frame)
        {
            StringBuilder builder = new StringBuilder();

            // Every frame except the top one is hidden but kept in the DOM, so its state survives
            // until it is on top again.
            if (!ReferenceEquals(frame, CurrentFrame))
            {
                builder.Append("display: none;");
            }

            // For FontWeight 600 on a lower frame, this yields "display:
            // none;--flexible-dialog-font-weight: 600; font-weight: 600;".
            if (frame.Options?.FontWeight is int fontWeight)
            {
                builder.Append($"--flexible-dialog-font-weight: {fontWeight}; font-weight: {fontWeight};");
            }

            return builder.ToString();
        }

        private static string GetFontWeightStyle(FlexibleDialogFrame frame)
        {
            // This returns an empty style when Options or FontWeight is null.
            if (frame.Options?.FontWeight is not int fontWeight)
            {
                return string.Empty;
            }

            return $"font-weight: {fontWeight};";
        }

        private string GetHostStyle()
        {
            if (!IsVisible)
            {
                return "display: none";
            }

            return string.Empty;
        }

        /// <summary>
        /// Per-dialog state. Parameters and Options stay null until SetParametersAndOptions finds
        /// this frame.
        /// </summary>
        private sealed class FlexibleDialogFrame
        {
            public RenderFragment Content { get; set; } = default!;

            public SDialogParameters Parameters { get; set; } = default!;

            public SDialogOptions Options { get; set; } = default!;

            public FlexibleDialogContext Context { get; set; } = default!;

            public bool IsShown { get; set; }
        }
    }
}
