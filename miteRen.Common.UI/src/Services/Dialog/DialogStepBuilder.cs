/*
 * Fluent helper that configures a dialog which moves between steps through
 * DialogViewModelBase.Next and Back. It writes into the SDialogOptions it is given and wires Next
 * and Back buttons to the view model it is given. Options and Vm are required and must be set in
 * the object initializer, while the localizer comes through the constructor. Every method returns
 * the same builder so calls can be chained, and each button method hands its setup to the matching
 * Options method in the order the calls are made.
 */
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using GeneratedLocalization.miteRen.Common.Localization;

namespace miteRen.Common.UI.Services.Dialog;

public sealed class DialogStepBuilder
{
    private CommonLocalizer Loc { get; init; }
    public required SDialogOptions Options { get; init; }
    public required DialogViewModelBase Vm { get; init; }

    public DialogStepBuilder(CommonLocalizer loc)
    {
        Loc = loc;
    }

    public DialogStepBuilder WithTitle(string title)
    {
        Options.Title = title;
        return this;
    }

    public DialogStepBuilder NextButton()
    {
        Options.AddWhiteFooterButton(btn =>
        {
            btn.Text = Loc.GetButtonsbtnNext();

            // The view model's Next runs synchronously, so the delegate returns an already
            // completed task to fit the Func<Task> signature.
            btn.CustomAction = () =>
            {
                Vm.Next();
                return Task.CompletedTask;
            };
        });

        return this;
    }

    public DialogStepBuilder BackButton()
    {
        Options.AddWhiteFooterButton(btn =>
        {
            btn.Text = Loc.GetButtonsbtnBack();

            btn.CustomAction = () =>
            {
                Vm.Back();
                return Task.CompletedTask;
            };
        });

        return this;
    }

    public DialogStepBuilder ConfirmButton()
    {
        Options.AddConfirmButton();
        return this;
    }

    public DialogStepBuilder CancelButton()
    {
        Options.AddCancelButton();
        return this;
    }

    public DialogStepBuilder ConfirmCancelButton()
    {
        Options.AddConfirmCancelButton();
        return this;
    }

    public DialogStepBuilder YesNoButton()
    {
        Options.AddYesNoButton();
        return this;
    }

    public DialogStepBuilder CloseButton()
    {
        Options.AddCloseButton();
        return this;
    }

    public DialogStepBuilder CustomFooterButton(Action<SDialogButton> button)
    {
        Options.AddCustomFooterButton(button);
        return this;
    }

    public DialogStepBuilder PrimaryFooterButton(Action<SDialogButton> button)
    {
        Options.AddPrimaryFooterButton(button);
        return this;
    }

    public DialogStepBuilder WhiteFooterButton(Action<SDialogButton> button)
    {
        Options.AddWhiteFooterButton(button);
        return this;
    }

    /// <summary>
    /// The caller's async delegate is used as is, so unlike the Next and Back buttons it can await
    /// work before completing.
    /// </summary>
    public DialogStepBuilder ActionButton(string text, Func<Task> action)
    {
        Options.AddWhiteFooterButton(btn =>
        {
            btn.Text = text;
            btn.CustomAction = action;

        });

        return this;
    }
}
