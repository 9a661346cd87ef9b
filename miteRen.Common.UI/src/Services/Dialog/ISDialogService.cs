using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Model;

namespace miteRen.Common.UI.Services.Dialog;

/// <summary>
///     Dialog API reference, usable when we need to use dialog programmatically
/// </summary>
public interface ISDialogService {
    /// <summary>
    ///     Event that is called when dialog instance is added to <see cref="DialogServiceTargets" /> instance.
    ///     It happens always when service is opening new dialog instance
    /// </summary>
    public event Action<ISDialogReference> OnDialogInstanceAdded;

    /// <summary>
    ///     Event that is called when close is requesed. Close must be invoked to perform UI changes
    /// </summary>
    public event Action<ISDialogReference, SDialogResult> OnDialogCloseRequested;

    /// <summary>
    ///     Show dialog with default dialog options
    /// </summary>
    /// <typeparam name="T">Blazor component</typeparam>
    /// <returns>Created dialog</returns>
    ISDialogReference Show<T>() where T : ComponentBase;

    /// <summary>
    ///     Show dialog with default dialog options with dialog title
    /// </summary>
    /// <typeparam name="T">Blazor component</typeparam>
    /// <param name="title">Dialog title</param>
    /// <returns>Created dialog</returns>
    ISDialogReference Show<T>(string title) where T : ComponentBase;

    /// <summary>
    ///     Show dialog with default dialog options and custom dialog options
    /// </summary>
    /// <typeparam name="T">Blazor component</typeparam>
    /// <param name="title">Dialog title</param>
    /// <param name="options">Dialog options</param>
    /// <returns>Created dialog</returns>
    ISDialogReference Show<T>(string title, Action<SDialogOptions> options)
        where T : ComponentBase;

    /// <summary>
    /// Parameter-only overload with default dialog options.
    /// </summary>
    ISDialogReference Show<T>(string title, Action<SDialogParameters> parameters)
        where T : ComponentBase;

    /// <summary>
    /// Full generic overload that all the generic shortcuts funnel into.
    /// </summary>
    ISDialogReference Show<T>(string title = "", Action<SDialogParameters>? parameters = null,
        Action<SDialogOptions>? options = null)
        where T : ComponentBase;

    /// <summary>
    ///     Show dialog by component type, without parameters and options
    /// </summary>
    /// <param name="contentComponent">Component Type (must inherited from DialogContentBase) </param>
    /// <returns>Created dialog</returns>
    ISDialogReference Show(Type contentComponent);

    /// <summary>
    ///     Show dialog by component type with title, without parameters and options
    /// </summary>
    /// <param name="contentComponent">Component Type (must inherited from DialogContentBase) </param>
    /// <param name="title">Dialog title</param>
    /// <returns>Created dialog</returns>
    ISDialogReference Show(Type contentComponent, string title);

    /// <summary>
    ///     Show dialog by component type with title and options
    /// </summary>
    /// <param name="contentComponent">Component Type (must inherited from DialogContentBase) </param>
    /// <param name="title">Dialog title</param>
    /// <param name="options">Dialog options</param>
    /// <returns>Created dialog</returns>
    ISDialogReference Show(Type contentComponent, string title, Action<SDialogOptions> options);

    /// <summary>
    ///     Show dialog by component type with title and dialog parameters
    /// </summary>
    /// <param name="contentComponent">Component Type (must inherited from DialogContentBase) </param>
    /// <param name="title">Dialog title</param>
    /// <param name="parameters">Dialog parameters</param>
    /// <returns>Created dialog</returns>
    ISDialogReference Show(Type contentComponent, string title, Action<SDialogParameters> parameters);

    /// <summary>
    ///     Show dialog by component type with title, dialog parameters and options
    /// </summary>
    /// <param name="contentComponent">Component Type (must inherited from DialogContentBase) </param>
    /// <param name="title">Dialog title</param>
    /// <param name="parameters">Dialog parameters</param>
    /// <param name="options">Dialog options</param>
    /// <returns>Created dialog</returns>
    ISDialogReference Show(Type contentComponent,
        string title = "",
        Action<SDialogParameters>? parameters = null,
        Action<SDialogOptions>? options = null);

    #region Message boxes

    /// <summary>
    ///     Shows message box with yes and no buttons. Result is true if yes button is clicked, otherwise false.
    /// </summary>
    /// <param name="title">Title</param>
    /// <param name="message">Message</param>
    /// <param name="btnYesSetup">Delegate to setup additional property for yes button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="btnNoSetup">Delegate to setup additional property for no button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="messageBoxOptions">Delegate to setup message box specific options, e.g. addition of custom user defined text box</param>
    /// <param name="dialogOptions">Base dialog options</param>
    /// <returns>True if user selected yes, otherwise false.</returns>
    Task<bool?> ShowYesNoMessageBox(string title, string message,
        Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null);

    /// <summary>
    ///     Shows message box with yes and no buttons. Result is true if yes button is clicked, otherwise false.
    /// </summary>
    /// <param name="title">Title</param>
    /// <param name="markupMessage">Message in form of Blazor markup</param>
    /// <param name="btnYesSetup">Delegate to setup additional property for yes button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="btnNoSetup">Delegate to setup additional property for no button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="messageBoxOptions">Delegate to setup message box specific options, e.g. addition of custom user defined text box</param>
    /// <param name="dialogOptions">Base dialog options</param>
    /// <returns>True if user selected yes, otherwise false.</returns>
    Task<bool?> ShowYesNoMessageBox(string title, MarkupString markupMessage,
        Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null);

    /// <summary>
    ///     Shows message box with confirm and cancel buttons. Result is true if yes button is clicked, otherwise false.
    /// </summary>
    /// <param name="title">Title</param>
    /// <param name="markupMessage">Message in form of Blazor markup</param>
    /// <param name="btnYesSetup">Delegate to setup additional property for yes button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="btnCancelSetup">Delegate to setup additional property for cancel button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="messageBoxOptions">Delegate to setup message box specific options, e.g. addition of custom user defined text box</param>
    /// <param name="dialogOptions">Base dialog options</param>
    /// <returns>True if user selected yes, otherwise false.</returns>
    Task<bool?> ShowConfirmCancelMessageBox(string title, MarkupString markupMessage,
        Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnCancelSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null);

    /// <summary>
    ///     Shows message box with confirm and cancel buttons. Result is true if yes button is clicked, otherwise false.
    /// </summary>
    /// <param name="title">Title</param>
    /// <param name="message">Message</param>
    /// <param name="btnYesSetup">Delegate to setup additional property for yes button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="btnCancelSetup">Delegate to setup additional property for cancel button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="messageBoxOptions">Delegate to setup message box specific options, e.g. addition of custom user defined text box</param>
    /// <param name="dialogOptions">Base dialog options</param>
    /// <returns>True if user selected yes, otherwise false.</returns>
    Task<bool?> ShowConfirmCancelMessageBox(string title, string message,
        Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnCancelSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null);

    /// <summary>
    ///     Shows message box with OK and Cancel buttons. Result is true if ok button is clicked, otherwise false.
    /// </summary>
    /// <param name="title">Title</param>
    /// <param name="message">Message</param>
    /// <param name="yesText">Yes/Accept button text</param>
    /// <param name="noText">No/Decline button text</param>
    /// <param name="cancelText">Cancel button text</param>
    /// <param name="btnYesSetup">Delegate to setup additional property for yes button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="btnNoSetup">Delegate to setup additional property for no button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="btnCancelSetup">Delegate to setup additional property for cancel button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="messageBoxOptions">Delegate to setup message box specific options, e.g. addition of custom user defined text box</param>
    /// <param name="dialogOptions">Base dialog options</param>
    /// <returns>True if user selected yes, otherwise false.</returns>
    Task<bool?> ShowMessageBox(string title, string message, string? yesText = "OK", string? noText = null,
        string? cancelText = null, Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null,
        Action<SDialogButton>? btnCancelSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null);

    /// <summary>
    ///     Shows message box with Ok and Cancel buttons. Result is true if ok button is clicked, otherwise false.
    /// </summary>
    /// <param name="title">Title</param>
    /// <param name="markupMessage">Message in form of Blazor markup</param>
    /// <param name="yesText">Yes/Accept button text</param>
    /// <param name="noText">No/Decline button text</param>
    /// <param name="cancelText">Cancel button text</param>
    /// <param name="btnYesSetup">Delegate to setup additional property for yes button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="btnNoSetup">Delegate to setup additional property for no button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="btnCancelSetup">Delegate to setup additional property for cancel button after set <see cref="SDialogButton.Text" /></param>
    /// <param name="messageBoxOptions">Delegate to setup message box specific options, e.g. addition of custom user defined text box</param>
    /// <param name="dialogOptions">Base dialog options</param>
    /// <returns>True if user selected yes, otherwise false.</returns>
    Task<bool?> ShowMessageBox(string title, MarkupString markupMessage, string? yesText = "OK",
        string? noText = null, string? cancelText = null,
        Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null,
        Action<SDialogButton>? btnCancelSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null);

    /// <summary>
    ///     Shows message box with custom setup options
    /// </summary>
    /// <param name="mboxOptionsSetup">Delegate to setup message box options</param>
    /// <param name="dialogOptionsSetup">Delegate to setup dialog options</param>
    /// <returns>Result of message box  dialog</returns>
    Task<SDialogResult> ShowMessageBox(Action<SMessageBoxOptions>? mboxOptionsSetup,
        Action<SDialogOptions>? dialogOptionsSetup = null);

    #endregion

    #region dialog editing

    /// <summary>
    ///     Close given dialog and returns null as result data
    /// </summary>
    /// <param name="dialog">Dialog reference to close</param>
    void Close(SDialogReference dialog);

    /// <summary>
    ///     Closes given dialog
    /// </summary>
    /// <param name="dialog">Dialog reference to close</param>
    /// <param name="result">A result to close the dialog with</param>
    void Close(SDialogReference dialog, SDialogResult result);

    #endregion

    #region Input fields

    /// <summary>
    ///     Shows dialog with numeric input field
    /// </summary>
    /// <param name="title">Title of the dialog</param>
    /// <param name="defaultValue">The default value displayed in the field</param>
    /// <param name="dialogOptions">Optional - setup additional dialog options</param>
    /// <param name="parametersSetup">Optional - setup additional <see cref="SDialogParameters"/></param>
    /// <returns>Value of the field or null if it was canceled</returns>
    Task<NumericKeyPadValue?> ShowKeyPad(
        string title,
        decimal? defaultValue,
        int numberOfDecimals = 2,
        decimal? minValue = null,
        decimal? maxValue = null,
        Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null,
        Action<SDialogParameters>? parametersSetup = null);

    /// <summary>
    /// Shows a numeric text box with confirm and cancel buttons and returns the value only when
    /// confirmed, otherwise null.
    /// </summary>
    Task<NumericKeyPadValue?> ShowNumericField(
        string title,
        decimal? defaultValue,
        int numberOfDecimals = 2,
        decimal? minValue = null,
        decimal? maxValue = null,
        Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null,
        Action<SDialogParameters>? parametersSetup = null);

    #endregion

    #region Others

    /// <summary>
    ///     Shows a simple loader with spinner icon
    /// </summary>
    /// <returns><see cref="ISDialogReference" /> for this dialog</returns>
    ISDialogReference ShowLoader();
    
    /// <summary>
    ///     Shows a simple loader with spinner icon
    /// </summary>
    /// <param name="caption">A caption to display above the spinner</param>
    /// <returns><see cref="ISDialogReference" /> for this dialog</returns>
    ISDialogReference ShowLoader(string? caption);

    /// <summary>
    ///     Shows a simple dialog with a QR code
    /// </summary>
    /// <returns><see cref="ISDialogReference" /> for this dialog</returns>
    ISDialogReference ShowQR(string value);

    /// <summary>
    /// Shows a localized offline notice with a single OK button; true only when that button is
    /// pressed.
    /// </summary>
    Task<bool?> ShowOfflineDialog();

    #endregion
}
