/*
 * Routes each dialog request to one of two dialog services, chosen by the current screen mode:
 * FlexibleDialogService when LayoutService reports Portrait, and ISDialogService for any other
 * mode. The mode is read again on every call, so a change in orientation between two calls sends
 * them to different services. All the Show overloads fill in an empty title or null parameters and
 * options, then funnel into the overload that takes a title, parameters and options. The message
 * box methods pass their arguments through unchanged; only the target service differs.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Presentation.Client.Enumerations;

namespace miteRen.Presentation.Client.Services.Dialog
{
    /// <summary>
    /// Implements IDialogProxyService so callers can open dialogs without knowing which dialog
    /// service suits the current layout.
    /// </summary>
    public class DialogProxyService : IDialogProxyService
    {
        /// <summary>
        /// Receives every request made while the screen mode is not Portrait.
        /// </summary>
        private ISDialogService _sDialogService;
        /// <summary>
        /// Receives every request made while the screen mode is Portrait.
        /// </summary>
        private FlexibleDialogService _flexibleDialogService;
        /// <summary>
        /// Read only for its Mode, which decides the target service on each call.
        /// </summary>
        private LayoutService _layoutService;

        public DialogProxyService(ISDialogService dialogService, FlexibleDialogService flexibleDialogService, LayoutService layoutService)
        {
            _sDialogService = dialogService;
            _flexibleDialogService = flexibleDialogService;
            _layoutService = layoutService;
        }

        /// <summary>
        /// Computed on every access and never cached, so the choice always follows the latest
        /// LayoutService.Mode.
        /// </summary>
        private bool UseFlexibleDialogService
        {
            get
            {
                return _layoutService.Mode == ScreenMode.Portrait;
            }
        }

        /// <summary>
        /// Shorthand overloads from here down fill the missing title with string.Empty and missing
        /// parameters or options with null before delegating.
        /// </summary>
        public Task<SDialogResult?> Show<TComponent>() where TComponent : ComponentBase
        {
            return Show<TComponent>(string.Empty, null, null);
        }

        public Task<SDialogResult?> Show<TComponent>(string title) where TComponent : ComponentBase
        {
            return Show<TComponent>(title, null, null);
        }

        public Task<SDialogResult?> Show<TComponent>(Action<SDialogOptions>? options) where TComponent : ComponentBase
        {
            return Show<TComponent>(string.Empty, null, options);
        }

        /// <summary>
        /// With two arguments this resolves to the (title, parameters) overload below rather than
        /// the one with optional options, and that overload passes a null options value on.
        /// </summary>
        public Task<SDialogResult?> Show<TComponent>(Action<SDialogParameters>? parameters) where TComponent : ComponentBase
        {
            return Show<TComponent>(string.Empty, parameters);
        }

        public Task<SDialogResult?> Show<TComponent>(Action<SDialogParameters>? parameters = null, Action<SDialogOptions>? options = null) where TComponent : ComponentBase
        {
            return Show<TComponent>(string.Empty, parameters, options);
        }

        public Task<SDialogResult?> Show<TComponent>(string title, Action<SDialogOptions>? options) where TComponent : ComponentBase
        {
            return Show<TComponent>(title, null, options);
        }

        public Task<SDialogResult?> Show<TComponent>(string title, Action<SDialogParameters>? parameters) where TComponent : ComponentBase
        {
            return Show<TComponent>(title, parameters, null);
        }

        /// <summary>
        /// The overload all other Show calls end in; it awaits the chosen service and returns its
        /// dialog result, which may be null.
        /// </summary>
        public async Task<SDialogResult?> Show<TComponent>(string title, Action<SDialogParameters>? parameters = null, Action<SDialogOptions>? options = null) where TComponent : ComponentBase
        {
            // The flexible service's Show takes no title argument, so the title has to travel
            // inside the options callback.
            if (UseFlexibleDialogService)
            {
                // Sets the title first and then runs the caller's callback, so a caller can still
                // override it: a title of "Edit" with options setting Title to "X" shows "X".
                Action<SDialogOptions>? dialogOptionsConfig = dialogOptions =>
                {
                    dialogOptions.Title = title;
                    options?.Invoke(dialogOptions);
                };

                return await _flexibleDialogService.Show<TComponent>(parameters, dialogOptionsConfig);
            }
            else
            {
                // The value returned by this service's Show exposes the outcome through its Result
                // member, and that is what gets awaited, so the call finishes only when the dialog
                // closes.
                return await _sDialogService.Show<TComponent>(title, parameters, options).Result;
            }
        }

        /// <summary>
        /// Plain-text message box with up to three buttons; yesText defaults to "OK", and no or
        /// cancel buttons appear only if their text is supplied to the underlying service.
        /// </summary>
        public Task<bool?> ShowMessageBox(string title, string message, string yesText = "OK", string? noText = null, string? cancelText = null, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null, Action<SDialogButton>? btnCancelSetup = null, Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null)
        {
            if (UseFlexibleDialogService)
            {
                return _flexibleDialogService.ShowMessageBox(title, message, yesText, noText, cancelText, btnYesSetup, btnNoSetup, btnCancelSetup, messageBoxOptions, dialogOptions);
            }
            else
            {
                return _sDialogService.ShowMessageBox(title, message, yesText, noText, cancelText, btnYesSetup, btnNoSetup, btnCancelSetup, messageBoxOptions, dialogOptions);
            }
        }

        /// <summary>
        /// Same as the plain-text message box, but the message is a MarkupString, so the underlying
        /// service gets it as markup instead of plain text.
        /// </summary>
        public Task<bool?> ShowMessageBox(string title, MarkupString markupMessage, string yesText = "OK", string? noText = null, string? cancelText = null, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null, Action<SDialogButton>? btnCancelSetup = null, Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null)
        {
            if (UseFlexibleDialogService)
            {
                return _flexibleDialogService.ShowMessageBox(title, markupMessage, yesText, noText, cancelText, btnYesSetup, btnNoSetup, btnCancelSetup, messageBoxOptions, dialogOptions);
            }
            else
            {
                return _sDialogService.ShowMessageBox(title, markupMessage, yesText, noText, cancelText, btnYesSetup, btnNoSetup, btnCancelSetup, messageBoxOptions, dialogOptions);
            }
        }

        /// <summary>
        /// Two-button yes/no box; the button captions come from the underlying service, and only
        /// the button setup callbacks are passed through.
        /// </summary>
        public Task<bool?> ShowYesNoMessageBox(string title, string message, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null, Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null)
        {
            if (UseFlexibleDialogService)
            {
                return _flexibleDialogService.ShowYesNoMessageBox(title, message, btnYesSetup, btnNoSetup, messageBoxOptions, dialogOptions);
            }
            else
            {
                return _sDialogService.ShowYesNoMessageBox(title, message, btnYesSetup, btnNoSetup, messageBoxOptions, dialogOptions);
            }
        }

        public Task<bool?> ShowYesNoMessageBox(string title, MarkupString markupMessage, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null, Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null)
        {
            if (UseFlexibleDialogService)
            {
                return _flexibleDialogService.ShowYesNoMessageBox(title, markupMessage, btnYesSetup, btnNoSetup, messageBoxOptions, dialogOptions);
            }
            else
            {
                return _sDialogService.ShowYesNoMessageBox(title, markupMessage, btnYesSetup, btnNoSetup, messageBoxOptions, dialogOptions);
            }
        }

        /// <summary>
        /// Confirm/cancel box; btnYesSetup configures the confirm button.
        /// </summary>
        public Task<bool?> ShowConfirmCancelMessageBox(string title, string message, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnCancelSetup = null, Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null)
        {
            if (UseFlexibleDialogService)
            {
                return _flexibleDialogService.ShowConfirmCancelMessageBox(title, message, btnYesSetup, btnCancelSetup, messageBoxOptions, dialogOptions);
            }
            else
            {
                return _sDialogService.ShowConfirmCancelMessageBox(title, message, btnYesSetup, btnCancelSetup, messageBoxOptions, dialogOptions);
            }
        }

        public Task<bool?> ShowConfirmCancelMessageBox(string title, MarkupString markupMessage, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnCancelSetup = null, Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null)
        {
            if (UseFlexibleDialogService)
            {
                return _flexibleDialogService.ShowConfirmCancelMessageBox(title, markupMessage, btnYesSetup, btnCancelSetup, messageBoxOptions, dialogOptions);
            }
            else
            {
                return _sDialogService.ShowConfirmCancelMessageBox(title, markupMessage, btnYesSetup, btnCancelSetup, messageBoxOptions, dialogOptions);
            }
        }

        /// <summary>
        /// Options-driven message box that returns the full SDialogResult instead of a nullable
        /// bool.
        /// </summary>
        public Task<SDialogResult?> ShowMessageBox(Action<SMessageBoxOptions> mboxOptionsSetup, Action<SDialogOptions>? dialogOptionsSetup = null)
        {
            if (UseFlexibleDialogService)
            {
                return _flexibleDialogService.ShowMessageBox(mboxOptionsSetup, dialogOptionsSetup);
            }
            else
            {
                return _sDialogService.ShowMessageBox(mboxOptionsSetup, dialogOptionsSetup);
            }
        }
    }
}
