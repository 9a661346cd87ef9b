using System;
using System.Collections.Generic;

using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common.UI.Helpers;

namespace miteRen.Common.UI.Services.Dialog.Model
{
    /// <summary>
    /// Per-dialog configuration: window look, size and the ordered list of footer buttons. Buttons
    /// render in the order they are added.
    /// </summary>
    public class SDialogOptions
    {
        /// <summary>
        /// Width, MaxWidth, Height and MinHeight stay null unless a caller sets them. The localizer
        /// may be null; button texts then come out null, except the Ok button's fixed fallback.
        /// </summary>
        public SDialogOptions(CommonLocalizer localizer)
        {
            IsModal = true;
            IsDraggable = true;
            Header = true;
            CloseButton = true;
            ShowContentBorder = false;
            UseFooterBackgroundShading = true;
            UseHeaderBackgroundShading = true;
            MinWidth = "200px";
            MaxHeight = "inherit";
            // Must start as an empty list; every Add method appends to it without a null check.
            FooterButtons = [];
            Localizer = localizer;
            HideDefaultFooterButtons = false;
            FooterTopBorderRounded = false;
            FooterBottomBorderRounded = false;
        }
        /// <summary>
        /// If true, modal mask will be rendered.
        /// </summary>
        public bool? IsModal { get; set; }
        /// <summary>
        /// If true, dialog will be draggable.
        /// </summary>
        public bool? IsDraggable { get; set; }
        /// <summary>
        /// If true, dialog will have the header displayed.
        /// Add an extra Id/Class for footer.
        /// </summary>
        public bool? Header { get; set; }
        /// <summary>
        /// If true, dialog will have close button on right side of header and header will be visible.
        /// Add an extra Id/Class for a button.
        /// </summary>
        public bool? CloseButton { get; set; }
        /// <summary>
        /// Content border is derived from the theme color.
        /// </summary>
        public bool? ShowContentBorder { get; set; }
        /// <summary>
        /// If true, footer will be highlithed, use this when you have buttons below to separate them from content.
        /// </summary>
        public bool? UseFooterBackgroundShading { get; set; }
        /// <summary>
        /// If true, header will have background shading applied like footer.
        /// </summary>
        public bool? UseHeaderBackgroundShading { get; set; }
        /// <summary>
        /// Hide default footer buttons like Ok, Yes, No, Close, Cancel. Use this property, if you want to specify custom buttons in footer.
        /// </summary>
        public bool? HideDefaultFooterButtons { get; set; }
        /// <summary>
        /// Flag to enable or disable the rounded border of the top part of the footer.
        /// </summary>
        public bool? FooterTopBorderRounded { get; set; }
        /// <summary>
        /// Flag to enable or disable the rounded border of the bottom part of the footer.
        /// </summary>
        public bool? FooterBottomBorderRounded { get; set; }
        /// <summary>
        /// Valid CSS value represents the width of a dialog component, such as 400px, 100%, 20rem, 1in, etc.
        /// </summary>
        public string Width { get; set; }
        /// <summary>
        /// Valid CSS value represents the minimum width of a dialog component, such as 200px, 200rem and so on. An em value will not work for this prop.
        /// </summary>
        public string MinWidth { get; set; }
        /// <summary>
        /// Valid CSS value represents the maximum width of a dialog component, such as 600px, 4in, 55mm, etc.
        /// </summary>
        public string MaxWidth { get; set; }
        /// <summary>
        /// Valid CSS value represents the height of a dialog component, such as 100%, 20em, 50px, etc.
        /// </summary>
        public string Height { get; set; }
        /// <summary>
        /// Valid CSS value represents the minimum height of a dialog component, such as 150px, 10em, 25%, etc.
        /// </summary>
        public string MinHeight { get; set; }
        /// <summary>
        /// Valid CSS value represents the maximum height of a dialog component, such as 400px, 25%, 50em, etc.
        /// Accepts inherit value.
        /// </summary>
        public string MaxHeight { get; set; }
        /// <summary>
        /// If true, enter key submit the form.
        /// </summary>
        public bool EnterConfirms { get; set; }
        /// <summary>
        /// Title, FinalClass, BackgroundColor and FontWeight have no defaults here; null means the
        /// dialog leaves them unset.
        /// </summary>
        public string Title { get; set; }
        public string FinalClass { get; set; }
        public string BackgroundColor { get; set; }
        public int? FontWeight { get; set; }
        public List<SDialogButton> FooterButtons { get; set; }
        public CommonLocalizer Localizer { get; }

        /// <summary>
        /// Replaces all existing footer buttons with a single Ok button. If
        /// HideDefaultFooterButtons is true or null, the list is only cleared and ends empty.
        /// </summary>
        public void InitializeDefaultButton(Action<SDialogButton> setup = null)
        {
            FooterButtons.Clear();
            if (HideDefaultFooterButtons.HasValue && (!HideDefaultFooterButtons.Value))
            {
                // The literal text is used only when no localizer is available or it returns null.
                var okButton = new SDialogButton
                {
                    ButtonId = SDialogButtonId.btnOk,
                    Name = "btnOk",
                    Text = Localizer?.GetButtonsbtnOk() ?? "V redu",
                    MinWidth = SDialogButtonMinWidth.MinWidth80,
                    ButtonType = SDialogButtonType.btnPrimary
                };

                // The setup callback runs after the defaults, so it can override any property,
                // including ButtonId.
                setup?.Invoke(okButton);
                FooterButtons.Add(okButton);
            }
        }


        /// <summary>
        /// Callers must set ButtonId and Text themselves; otherwise ButtonId stays btnOk and
        /// IsSubmitButton treats the button as a submit button.
        /// </summary>
        public void AddCustomFooterButton(Action<SDialogButton> buttonSetup)
        {
            var customButton = new SDialogButton
            {
                ButtonType = SDialogButtonType.btnCustom,
                MinWidth = SDialogButtonMinWidth.MinWidth80
            };
            buttonSetup?.Invoke(customButton);
            FooterButtons.Add(customButton);
        }

        /// <summary>
        /// Yes is added before No, which fixes their order in the footer. Only Yes has Submit set
        /// explicitly.
        /// </summary>
        public void AddYesNoButton(Action<SDialogButton> yesButtonSetup = null, Action<SDialogButton> noButtonSetup = null)
        {
            var yesCustomButton = new SDialogButton
            {
                ButtonType = SDialogButtonType.btnPrimary,
                MinWidth = SDialogButtonMinWidth.MinWidth80,
                ButtonId = SDialogButtonId.btnYes,
                Submit = true,
                Text = Localizer?.GetButtonsbtnYes(),
            };
            yesButtonSetup?.Invoke(yesCustomButton);
            FooterButtons.Add(yesCustomButton);

            var noCustomButton = new SDialogButton
            {
                ButtonType = SDialogButtonType.btnWhite,
                MinWidth = SDialogButtonMinWidth.MinWidth80,
                ButtonId = SDialogButtonId.btnNo,
                Text = Localizer?.GetButtonsbtnNo(),
            };
            noButtonSetup?.Invoke(noCustomButton);
            FooterButtons.Add(noCustomButton);
        }

        /// <summary>
        /// Adds the instance as given, without applying any defaults; adding the same instance
        /// twice lists it twice.
        /// </summary>
        public void AddCustomFooterButton(SDialogButton button)
        {
            FooterButtons.Add(button);
        }

        public void AddPrimaryFooterButton(Action<SDialogButton> buttonSetup)
        {
            var primaryButton = new SDialogButton
            {
                ButtonType = SDialogButtonType.btnPrimary,
                MinWidth = SDialogButtonMinWidth.MinWidth80
            };
            buttonSetup?.Invoke(primaryButton);
            FooterButtons.Add(primaryButton);
        }

        public void AddWhiteFooterButton(Action<SDialogButton> buttonSetup)
        {
            var whiteButton = new SDialogButton
            {
                ButtonType = SDialogButtonType.btnWhite,
                MinWidth = SDialogButtonMinWidth.MinWidth80
            };
            buttonSetup?.Invoke(whiteButton);
            FooterButtons.Add(whiteButton);
        }

        /// <summary>
        /// Confirm/Ok button with submit is true to finalize in footer.
        /// </summary>
        public void AddConfirmButton(Action<SDialogButton> okButtonSetup = null)
        {
            var okButton = GenerateConfirmButton();
            okButtonSetup?.Invoke(okButton);
            FooterButtons.Add(okButton);
        }

        public void AddSaveButton(Action<SDialogButton> okButtonSetup = null)
        {
            var okButton = GenerateSaveButton();
            okButtonSetup?.Invoke(okButton);
            FooterButtons.Add(okButton);
        }

        /// <summary>
        /// On mobile, or when Enter confirms, the plain label is used; otherwise the label variant
        /// for the F9 shortcut is shown.
        /// </summary>
        private SDialogButton GenerateConfirmButton()
        {
            return new SDialogButton
            {
                ButtonType = SDialogButtonType.btnPrimary,
                MinWidth = SDialogButtonMinWidth.MinWidth80,
                ButtonId = SDialogButtonId.btnConfirm,
                Text = MobileHelper.IsMobile ? Localizer?.GetButtonsbtnConfirm() :
                        EnterConfirms ? Localizer?.GetButtonsbtnConfirm() : Localizer?.GetButtonsbtnConfirmF9(),
                Submit = true
            };
        }

        /// <summary>
        /// The Save button reuses btnConfirm as its id, so result checks for btnConfirm and
        /// HasConfirmed also succeed for Save.
        /// </summary>
        private SDialogButton GenerateSaveButton()
        {
            return new SDialogButton
            {
                ButtonType = SDialogButtonType.btnPrimary,
                MinWidth = SDialogButtonMinWidth.MinWidth80,
                ButtonId = SDialogButtonId.btnConfirm,
                Text = MobileHelper.IsMobile ? Localizer?.GetButtonsbtnSave() :
                        EnterConfirms ? Localizer?.GetButtonsbtnSave() : Localizer?.GetButtonsbtnSaveF9(),
                Submit = true
            };
        }

        /// <summary>
        /// Both setup callbacks run before either button is added. reverse only swaps the footer
        /// order: Cancel then Confirm.
        /// </summary>
        public void AddConfirmCancelButton(Action<SDialogButton> okButtonSetup = null, Action<SDialogButton> cancelButtonSetup = null, bool reverse = false)
        {
            var okButton = GenerateConfirmButton();
            okButtonSetup?.Invoke(okButton);

            var cancelButton = GenerateCancelButton();
            cancelButtonSetup?.Invoke(cancelButton);

            if (reverse)
            {
                FooterButtons.Add(cancelButton);
                FooterButtons.Add(okButton);
            }
            else
            {
                FooterButtons.Add(okButton);
                FooterButtons.Add(cancelButton);
            }
        }


        public void AddCancelButton(Action<SDialogButton> cancelButtonSetup = null)
        {
            var cancelButton = GenerateCancelButton();
            cancelButtonSetup?.Invoke(cancelButton);
            FooterButtons.Add(cancelButton);
        }

        private SDialogButton GenerateCancelButton()
        {
            return new SDialogButton
            {
                ButtonType = SDialogButtonType.btnWhite,
                MinWidth = SDialogButtonMinWidth.MinWidth80,
                ButtonId = SDialogButtonId.btnCancel,
                Text = Localizer?.GetButtonsbtnCancel(),
            };
        }

        /// <summary>
        /// Confirm/Close button with submit is false to finalize in footer.
        /// </summary>
        public void AddCloseButton(Action<SDialogButton> closeButtonSetup = null)
        {
            var closeButton = GenerateCloseButton();
            closeButtonSetup?.Invoke(closeButton);
            FooterButtons.Add(closeButton);
        }

        /// <summary>
        /// A Close button carries the btnCancel id, so clicking it is indistinguishable from Cancel
        /// in IsCancelButton and in the result.
        /// </summary>
        private SDialogButton GenerateCloseButton()
        {
            return new SDialogButton
            {
                ButtonType = SDialogButtonType.btnWhite,
                MinWidth = SDialogButtonMinWidth.MinWidth80,
                ButtonId = SDialogButtonId.btnCancel,
                Text = Localizer?.GetButtonsbtnClose()
            };
        }
    }
}
