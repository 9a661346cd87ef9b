/*
 * Configures a message box: a title, a message given as plain text, markup or a render fragment,
 * up to three standard buttons, and any number of extra ones. By default only a Yes button exists,
 * a flat, bold, white one with the text Ok; No and Cancel stay null until their setup methods run.
 * Each Setup method creates its button if missing, forces its id and styling, then runs the
 * caller's action. Calling a Setup method again reapplies those defaults over earlier changes. The
 * Ignore methods remove a button by setting it to null.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;

namespace miteRen.Common.UI.Services.Dialog.Model
{
    public class SMessageBoxOptions
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public MarkupString? MarkupMessage { get; set; }

        public RenderFragment MessageContent { get; set; }

        public SDialogButton YesButton { get; set; }

        public SDialogButton NoButton { get; set; }

        public SDialogButton CancelButton { get; set; }
        public List<SDialogButton> ExtraButtons { get; set; } = [];

        public SMessageBoxOptions()
        {
            // The default Yes button uses the btnWhite type; SetupYesButton switches it to
            // btnPrimary and turns off its shadow.
            YesButton = new SDialogButton
            {
                Text = "Ok",
                ButtonType = SDialogButtonType.btnWhite,
                BoldFont = true,
                ButtonId = SDialogButtonId.btnYes,
                FillMode = SDialogButtonFillMode.Flat
            };
        }

        public void IgnoreYesButton()
        {
            YesButton = null;
        }

        public void SetupYesButton(Action<SDialogButton> btnSetup)
        {
            if (YesButton is null)
                YesButton = new SDialogButton();

            YesButton.ButtonId = SDialogButtonId.btnYes;
            YesButton.FillMode = SDialogButtonFillMode.Flat;
            YesButton.Shadow = false;
            YesButton.MinWidth = SDialogButtonMinWidth.MinWidth80;
            YesButton.BoldFont = true;
            YesButton.ButtonType = SDialogButtonType.btnPrimary;
            btnSetup?.Invoke(YesButton);
        }

        public void IgnoreNoButton()
        {
            NoButton = null;
        }

        public void SetupNoButton(Action<SDialogButton> btnSetup)
        {
            if (NoButton is null)
                NoButton = new SDialogButton();

            NoButton.ButtonId = SDialogButtonId.btnNo;
            NoButton.FillMode = SDialogButtonFillMode.Flat;
            // The No button keeps its shadow, while Yes, Cancel and extra buttons have it turned
            // off.
            NoButton.Shadow = true;
            NoButton.MinWidth = SDialogButtonMinWidth.MinWidth80;
            NoButton.BoldFont = true;
            NoButton.ButtonType = SDialogButtonType.btnWhite;
            btnSetup?.Invoke(NoButton);
        }

        public void IgnoreCancelButton()
        {
            CancelButton = null;
        }

        public void SetupCancelButton(Action<SDialogButton> btnSetup)
        {
            if (CancelButton is null)
                CancelButton = new SDialogButton();

            CancelButton.ButtonId = SDialogButtonId.btnCancel;
            CancelButton.FillMode = SDialogButtonFillMode.Flat;
            CancelButton.Shadow = false;
            CancelButton.BoldFont = true;
            CancelButton.MinWidth = SDialogButtonMinWidth.MinWidth80;
            CancelButton.ButtonType = SDialogButtonType.btnWhite;
            btnSetup?.Invoke(CancelButton);
        }

        public void AddExtraButton(Action<SDialogButton> btnSetup)
        {
            // Extra buttons get no id here, so they keep the btnOk id from SDialogButton's
            // initializer unless the setup action sets one.
            var btn = new SDialogButton();
            btn.FillMode = SDialogButtonFillMode.Flat;
            btn.Shadow = false;
            btn.BoldFont = true;
            btn.MinWidth = SDialogButtonMinWidth.MinWidth80;
            btn.ButtonType = SDialogButtonType.btnWhite;
            btnSetup?.Invoke(btn);

            ExtraButtons.Add(btn);
        }
    }
}
