/*
 * Declares the dialog calls the client awaits. Show opens a component as a dialog, optionally with
 * a title, a setup action for its parameters and one for its options. The message box methods
 * build a dialog from text or markup with up to three buttons, each adjustable through its own
 * setup action, and complete with a nullable bool.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Presentation.Client.Enumerations;

namespace miteRen.Presentation.Client.Services.Dialog
{
    public interface IDialogProxyService
    {
        /// <summary>
        /// A call with no arguments binds here rather than to the all-defaults overload below,
        /// because C# prefers a candidate that needs no default values.
        /// </summary>
        Task<SDialogResult?> Show<TComponent>() where TComponent : ComponentBase;
        Task<SDialogResult?> Show<TComponent>(string title) where TComponent : ComponentBase;
        /// <summary>
        /// This overload and the next differ only in their delegate's parameter type, so a bare
        /// null argument matches both (and the title overload) and is ambiguous; cast it.
        /// </summary>
        Task<SDialogResult?> Show<TComponent>(Action<SDialogOptions>? options) where TComponent : ComponentBase;
        Task<SDialogResult?> Show<TComponent>(Action<SDialogParameters>? parameters) where TComponent : ComponentBase;
        Task<SDialogResult?> Show<TComponent>(Action<SDialogParameters>? parameters = null, Action<SDialogOptions>? options = null) where TComponent : ComponentBase;
        Task<SDialogResult?> Show<TComponent>(string title, Action<SDialogOptions>? options) where TComponent : ComponentBase;
        Task<SDialogResult?> Show<TComponent>(string title, Action<SDialogParameters>? parameters) where TComponent : ComponentBase;
        Task<SDialogResult?> Show<TComponent>(string title, Action<SDialogParameters>? parameters = null, Action<SDialogOptions>? options = null) where TComponent : ComponentBase;
        /// <summary>
        /// A string argument selects this overload and a MarkupString the next one. There is no
        /// implicit conversion from string to MarkupString, so markup has to be cast explicitly.
        /// </summary>
        Task<bool?> ShowMessageBox(string title, string message, string yesText = "OK", string? noText = null, string? cancelText = null, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null, Action<SDialogButton>? btnCancelSetup = null, Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null);
        Task<bool?> ShowMessageBox(string title, MarkupString markupMessage, string yesText = "OK", string? noText = null, string? cancelText = null, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null, Action<SDialogButton>? btnCancelSetup = null, Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null);
        /// <summary>
        /// Fixes the buttons to a yes/no pair, so only their setup actions can be passed.
        /// </summary>
        Task<bool?> ShowYesNoMessageBox(string title, string message, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null, Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null);
        Task<bool?> ShowYesNoMessageBox(string title, MarkupString markupMessage, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null, Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null);
        Task<bool?> ShowConfirmCancelMessageBox(string title, string message, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnCancelSetup = null, Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null);
        Task<bool?> ShowConfirmCancelMessageBox(string title, MarkupString markupMessage, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnCancelSetup = null, Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null);
        /// <summary>
        /// Unlike the other message boxes, this one returns the whole SDialogResult and takes its
        /// content only through the options setup action.
        /// </summary>
        Task<SDialogResult?> ShowMessageBox(Action<SMessageBoxOptions> mboxOptionsSetup, Action<SDialogOptions>? dialogOptionsSetup = null);
    }
}
