/*
 * Builds message boxes, numeric input dialogs, loaders and a QR dialog on top of the generic Show
 * pipeline. The string and markup overloads pass their arguments through SetupMessageBoxOptions
 * into the Action-based ShowMessageBox. That method turns the filled SMessageBoxOptions into
 * SMessageBoxContainer parameters and footer buttons, awaits dialog.Result, and the callers map
 * the clicked button id to a bool. While a message box is open, the Message group's action
 * container, if one is provided, is pushed onto HotKeyContext and popped once the result arrives.
 * Close here only raises OnDialogCloseRequested, so a listener must perform the actual UI change.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Common.UI.Shared.Model;

namespace miteRen.Common.UI.Services.Dialog;

public partial class SDialogService : ISDialogService {
    //
    // MESSAGE BOXES
    //
    private static void SetupMessageBoxOptions(
        string? title,
        string? message,
        MarkupString? markupMessage,
        string? yesText,
        string? noText,
        string? cancelText,
        Action<SDialogButton>? btnYesSetup,
        Action<SDialogButton>? btnNoSetup,
        Action<SDialogButton>? btnCancelSetup,
        Action<SMessageBoxOptions>? messageBoxOptions,
        SMessageBoxOptions options) {
        // Title is assigned even when null; ShowMessageBox later falls back to an empty title and
        // hides the header in that case.
        options.Title = title;

        // Message and markup are only overwritten when supplied, so the string overloads pass null
        // markup and the markup overloads pass null message without clearing the other.
        if (null != message) {
            options.Message = message;
        }

        if (markupMessage.HasValue) {
            options.MarkupMessage = markupMessage;
        }

        // A null or empty text removes the button instead of showing a blank one: the default
        // yesText "OK" gives a single button, while passing "" gives a box with no yes button.
        if (!string.IsNullOrEmpty(yesText)) {
            options.SetupYesButton(btn => {
                btn.Text = yesText;
                // Call onlky after explicit text is set to be possible to override it via `btnYesSetup`
                btnYesSetup?.Invoke(btn);
            });
        }
        else {
            options.IgnoreYesButton();
        }

        // Same rule for the no button; most overloads pass null here, which removes it.
        if (!string.IsNullOrEmpty(noText)) {
            options.SetupNoButton(btn => {
                btn.Text = noText;
                btnNoSetup?.Invoke(btn);
            });
        }
        else {
            options.IgnoreNoButton();
        }

        // Same rule for the cancel button.
        if (!string.IsNullOrEmpty(cancelText)) {
            options.SetupCancelButton(btn => {
                btn.Text = cancelText;
                btnCancelSetup?.Invoke(btn);
            });
        }
        else {
            options.IgnoreCancelButton();
        }

        // Runs last, so the caller's delegate can override the title, message and every button
        // configured above.
        messageBoxOptions?.Invoke(options);
    }

    public async Task<bool?> ShowMessageBox(string title, string message, string? yesText = "OK",
        string? noText = null, string? cancelText = null,
        Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null,
        Action<SDialogButton>? btnCancelSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null) {
        var dialogResult = await ShowMessageBox(options => {
            SetupMessageBoxOptions(title, message, null, yesText, noText, cancelText,
                btnYesSetup, btnNoSetup, btnCancelSetup,
                messageBoxOptions, options);
        }, dialogOptions);

        // Yields true only for a non-cancelled result whose button id is yes, ok or confirm; a
        // null BtnId or any other button gives false, so this expression is never null despite the
        // bool? return type.
        return !dialogResult.Cancelled && dialogResult.BtnId?.ButtonId is SDialogButtonId.btnYes
            or SDialogButtonId.btnOk or SDialogButtonId.btnConfirm;
    }

    public async Task<bool?> ShowMessageBox(string title, MarkupString markupMessage, string? yesText = "OK",
        string? noText = null, string? cancelText = null,
        Action<SDialogButton>? btnYesSetup = null, Action<SDialogButton>? btnNoSetup = null,
        Action<SDialogButton>? btnCancelSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null, Action<SDialogOptions>? dialogOptions = null) {
        var dialogResult = await ShowMessageBox(options => {
            SetupMessageBoxOptions(title, null, markupMessage, yesText, noText, cancelText,
                btnYesSetup, btnNoSetup, btnCancelSetup,
                messageBoxOptions, options);

        }, dialogOptions);

        // This markup overload accepts only yes or ok as a positive answer; confirm counts as
        // false here, unlike the string overload.
        return !dialogResult.Cancelled && dialogResult.BtnId?.ButtonId is SDialogButtonId.btnYes
            or SDialogButtonId.btnOk;
    }

    public async Task<bool?> ShowYesNoMessageBox(
        string title, string message,
        Action<SDialogButton>? btnYesSetup = null,
        Action<SDialogButton>? btnNoSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null,
        Action<SDialogOptions>? dialogOptions = null) {
        var dialogResult = await ShowMessageBox(options => {
            // Localizer null falls back to the literal texts; cancel text is null, so only yes and
            // no buttons appear.
            SetupMessageBoxOptions(
                title, message, null,
                Localizer?.GetButtonsbtnYes() ?? "Da", Localizer?.GetButtonsbtnNo() ?? "Ne", null,
                btnYesSetup, btnNoSetup, null,
                messageBoxOptions, options);
        }, dialogOptions);

        return !dialogResult.Cancelled && dialogResult.BtnId?.ButtonId is SDialogButtonId.btnYes
            or SDialogButtonId.btnOk or SDialogButtonId.btnConfirm;
    }

    public async Task<bool?> ShowYesNoMessageBox(
        string title, MarkupString markupMessage,
        Action<SDialogButton>? btnYesSetup = null,
        Action<SDialogButton>? btnNoSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null,
        Action<SDialogOptions>? dialogOptions = null) {
        var dialogResult = await ShowMessageBox(options => {
            SetupMessageBoxOptions(
                title, null, markupMessage,
                Localizer?.GetButtonsbtnYes() ?? "Da", Localizer?.GetButtonsbtnNo() ?? "Ne", null,
                btnYesSetup, btnNoSetup, null,
                messageBoxOptions, options);
        }, dialogOptions);

        return !dialogResult.Cancelled && dialogResult.BtnId?.ButtonId is SDialogButtonId.btnYes
            or SDialogButtonId.btnOk or SDialogButtonId.btnConfirm;
    }

    public async Task<bool?> ShowConfirmCancelMessageBox(
        string title, MarkupString markupMessage,
        Action<SDialogButton>? btnYesSetup = null,
        Action<SDialogButton>? btnCancelSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null,
        Action<SDialogOptions>? dialogOptions = null) {
        var dialogResult = await ShowMessageBox(options => {
            // The confirm text occupies the yes slot, so btnYesSetup customises the confirm
            // button; the no slot is null and therefore removed.
            SetupMessageBoxOptions(
                title, null, markupMessage,
                Localizer?.GetButtonsbtnConfirm() ?? "Potrdi", null, Localizer?.GetButtonsbtnCancel() ?? "Prekliči",
                btnYesSetup, null, btnCancelSetup,
                messageBoxOptions, options);
        }, dialogOptions);

        return !dialogResult.Cancelled && dialogResult.BtnId?.ButtonId is SDialogButtonId.btnYes
            or SDialogButtonId.btnOk;
    }

    public async Task<bool?> ShowConfirmCancelMessageBox(
        string title, string message,
        Action<SDialogButton>? btnYesSetup = null,
        Action<SDialogButton>? btnCancelSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null,
        Action<SDialogOptions>? dialogOptions = null) {
        var dialogResult = await ShowMessageBox(options => {
            SetupMessageBoxOptions(
                title, message, null,
                Localizer?.GetButtonsbtnConfirm() ?? "Potrdi", null, Localizer?.GetButtonsbtnCancel() ?? "Prekliči",
                btnYesSetup, null, btnCancelSetup,
                messageBoxOptions, options);
        }, dialogOptions);

        return !dialogResult.Cancelled && dialogResult.BtnId?.ButtonId is SDialogButtonId.btnYes
            or SDialogButtonId.btnOk;
    }

    public async Task<SDialogResult> ShowMessageBox(Action<SMessageBoxOptions>? mboxOptionsSetup,
        Action<SDialogOptions>? dialogOptionsSetup = null) {
        // Options are filled before Show is called, so the parameter and option closures below
        // read the final values.
        SMessageBoxOptions messageOptions = new();
        mboxOptionsSetup?.Invoke(messageOptions);

        // A null title becomes an empty string, which also turns the header off below.
        var dialog = Show<SMessageBoxContainer>(messageOptions.Title ?? string.Empty,
            p => {
                // Each of Message, MarkupMessage and MessageContent is passed only when set, so
                // the container receives only the content forms actually used.
                if (!string.IsNullOrEmpty(messageOptions.Message)) {
                    p.Add(nameof(SMessageBoxContainer.Message), messageOptions.Message);
                }

                if (messageOptions.MarkupMessage != null) {
                    p.Add(nameof(SMessageBoxContainer.MarkupMessage), messageOptions.MarkupMessage);
                }

                if (messageOptions.MessageContent != null) {
                    p.Add(nameof(SMessageBoxContainer.MessageContent), messageOptions.MessageContent);
                }
            },
            o => {
                // The header shows only for a non-empty title, and the header close button is
                // turned off.
                o.Header = !string.IsNullOrEmpty(messageOptions.Title);
                o.CloseButton = false;
                o.FooterBottomBorderRounded = true;
                o.UseFooterBackgroundShading = true;
                o.UseHeaderBackgroundShading = true;
                o.ShowContentBorder = false;

                // Footer buttons are added in a fixed order: yes, no, cancel, then extra buttons
                // in list order.
                if (messageOptions.YesButton is not null) {
                    o.AddCustomFooterButton(messageOptions.YesButton);
                }

                if (messageOptions.NoButton is not null) {
                    o.AddCustomFooterButton(messageOptions.NoButton);
                }

                if (messageOptions.CancelButton is not null) {
                    o.AddCustomFooterButton(messageOptions.CancelButton);
                }

                foreach (var extraBtn in messageOptions.ExtraButtons) {
                    o.AddCustomFooterButton(extraBtn);
                }

                // Applied after the message box defaults so callers can override any of them.
                dialogOptionsSetup?.Invoke(o);
            });
        // Without a provider the dialog is simply awaited at the end, with no hotkey context
        // change.
        if (ActionContainerProvider != null) {
            IActionContainer? mboxActionContainer =
                ActionContainerProvider.GetActionContainer(PosActionGroupId.Message);
            if (mboxActionContainer != null) {
                // The container gets the dialog as its context and stays on the hotkey stack while
                // the box is open.
                mboxActionContainer.SetContext(dialog);
                HotKeyContext.Push(mboxActionContainer);
            }

            var result = await dialog.Result;

            // Pops only when a push happened, keeping pushes and pops paired.
            if (mboxActionContainer != null) {
                HotKeyContext.Pop();
            }

            return result;
        }

        return await dialog.Result;
    }

    public void Close(SDialogReference dialog) {
        // Closing without a result reports an Ok result carrying null data.
        Close(dialog, SDialogResult.Ok<object?>(null));
    }

    //
    // OPERATIONS
    //
    public virtual void Close(SDialogReference dialog, SDialogResult result) {
        // Only raises the event; with no subscriber, nothing closes.
        OnDialogCloseRequested?.Invoke(dialog, result);
    }

    public virtual ISDialogReference CreateReference() {
        // Each dialog gets a fresh Guid, which Show also uses as the render key and instance Id.
        return new SDialogReference(Guid.NewGuid(), this);
    }

    public async Task<NumericKeyPadValue?> ShowKeyPad(string title,
        decimal? defaultValue,
        int numberOfDecimals = 2,
        decimal? minValue = null,
        decimal? maxValue = null,
        Action<SDialogButton>? btnYesSetup = null,
        Action<SDialogButton>? btnNoSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null,
        Action<SDialogOptions>? dialogOptions = null,
        Action<SDialogParameters>? parametersSetup = null) {
        // Declared before Show so the confirm callback's closure can reach the dialog it belongs
        // to; res is likewise captured and set from inside the callback.
        ISDialogReference? dialog = null;
        NumericKeyPadValue? res = null;
        dialog = Show<NumericKeyPad>("", p => {
                if (defaultValue != null) {
                    // The default is sent as a formatted string, e.g. 1234.5 with 2 decimals and
                    // "n2" gives "1,234.50" under an en-US culture; group and decimal separators
                    // follow the current culture.
                    p.Add("Value", defaultValue.Value.ToString($"n{numberOfDecimals}"));
                }

                if (minValue != null) {
                    p.Add("MinValue", minValue);
                }

                if (maxValue != null) {
                    p.Add("MaxValue", maxValue);
                }

                p.Add("NumberOfDecimals", numberOfDecimals);
                // Confirming stores the value and then closes the instance; if the cancel button
                // ends the dialog instead, res stays null and the method returns null.
                p.Add("OnValueConfirmed", EventCallback.Factory.Create<NumericKeyPadValue>(this, value => {
                    res = value;
                    dialog?.DialogInstance?.Close();
                }));
                parametersSetup?.Invoke(p);
            },
            o => {
                o.AddCancelButton();
                o.Header = true;
                o.Title = title;
                o.HideDefaultFooterButtons = true;
                o.MinWidth = null;
                o.FinalClass = "s-numeric-keypad-dialog";
                o.EnterConfirms = true;
            });

        // The dialog's own result is ignored; the answer comes only from res.
        await dialog.Result;

        return res;
    }

    public async Task<NumericKeyPadValue?> ShowNumericField(string title,
        decimal? defaultValue,
        int numberOfDecimals = 2,
        decimal? minValue = null,
        decimal? maxValue = null,
        Action<SDialogButton>? btnYesSetup = null,
        Action<SDialogButton>? btnNoSetup = null,
        Action<SMessageBoxOptions>? messageBoxOptions = null,
        Action<SDialogOptions>? dialogOptions = null,
        Action<SDialogParameters>? parametersSetup = null) {
        // Unlike the keypad, the value is read from the dialog result's data rather than from a
        // callback.
        SDialogResult? r = await Show<NumericTextBox>("", p => {
                if (defaultValue != null) {
                    // Passed as a decimal, not as a formatted string as in ShowKeyPad.
                    p.Add("Value", defaultValue.Value);
                }

                if (minValue != null) {
                    p.Add("MinValue", minValue);
                }

                if (maxValue != null) {
                    p.Add("MaxValue", maxValue);
                }

                p.Add("NumberOfDecimals", numberOfDecimals);
                parametersSetup?.Invoke(p);
            },
            o => {
                o.AddConfirmCancelButton();
                o.Header = true;
                o.Title = title;
                o.HideDefaultFooterButtons = true;
                o.MinWidth = null;
                o.EnterConfirms = true;
            }).Result;

        // A missing or unconfirmed result, or data of another type, yields null.
        if (r != null && r.HasConfirmed) {
            return r.Data as NumericKeyPadValue;
        }

        return null;
    }

    //
    // OTHER
    //
    public ISDialogReference ShowLoader() {
        // Headerless loader with a fixed 200px height and no footer buttons.
        return Show<SLoaderDialog>(string.Empty, opt => {
            opt.Header = false;
            opt.ShowContentBorder = false;
            opt.UseFooterBackgroundShading = false;
            opt.HideDefaultFooterButtons = true;
            opt.Height = "200px";
        });
    }

    public ISDialogReference ShowLoader(string? caption) {
        // The caption becomes the dialog title, shown in a header without a close button.
        return Show<SLoaderDialog>(caption!, opt => {
            opt.Header = true;
            opt.ShowContentBorder = false;
            opt.UseFooterBackgroundShading = false;
            opt.HideDefaultFooterButtons = true;
            opt.Height = "250px";
            opt.Width = "350px";
            opt.CloseButton = false;
        });
    }

    public ISDialogReference ShowQR(string value) {
        // The value goes to the component's "Value" parameter; no footer buttons are added here,
        // so Show's default-button step decides the footer.
        return Show<SQRDialog>(string.Empty, p => { p.Add("Value", value); },
            o => {
                o.Header = false;
                o.ShowContentBorder = false;
                o.UseFooterBackgroundShading = false;
            });
    }

    public Task<bool?> ShowOfflineDialog() {
        // Empty title hides the header and the default yesText gives a single OK button; with no
        // Localizer the message is empty and is then not passed to the container.
        return ShowMessageBox(string.Empty, Localizer?.GetDialogOffline() ?? string.Empty);
    }
}
