using miteRen.Common.UI.Shared.Components.Toolbar;

namespace miteRen.Common.UI.Services.Dialog.Model
{
    /// <summary>
    /// Footer button model shared by dialogs and message boxes; the helper methods below turn its
    /// enums into CSS class fragments and submit/cancel roles.
    /// </summary>
    public class SDialogButton
    {
        /// <summary>
        /// The name of the button (used for reference).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The text displayed on the button.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The icon displayed on the button.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// The icon class applied to the button's icon.
        /// </summary>
        public string IconClass { get; set; }

        /// <summary>
        /// The CSS class applied to the button.
        /// </summary>
        public string Class { get; set; }

        /// <summary>
        /// Renders the button text in bold.
        /// </summary>
        public bool BoldFont { get; set; } = false;

        /// <summary>
        /// Trigger form submit when the button is clicked.
        /// </summary>
        public bool? Submit { get; set; } = null;

        /// <summary>
        /// Addtionally ensures a button does not trigger form submission, effectively ignoring the key down F9 event.
        /// This is useful for buttons that should perform an action without submitting the form.
        /// </summary>
        public bool? PreventSubmit { get; set; } = null;

        /// <summary>
        /// Prevent the dialog content from being closed when the button is clicked.
        /// </summary>
        public bool PreventClose { get; set; } = false;

        /// <summary>
        /// An action to execute before closing the dialog (used for Yes/No or Ok dialogs).
        /// </summary>
        public Func<Task> BeforeResultCustomAction { get; set; } = null;

        /// <summary>
        /// An action to execute when the button is clicked.
        /// </summary>
        public Func<Task> CustomAction { get; set; } = null;

        /// <summary>
        /// Minimum button width.
        /// </summary>
        public SDialogButtonMinWidth MinWidth { get; set; } = SDialogButtonMinWidth.MinWidth60;

        /// <summary>
        /// Style of button filling.
        /// </summary>
        public SDialogButtonFillMode FillMode { get; set; } = SDialogButtonFillMode.Solid;

        /// <summary>
        /// check is button add overflow property or not.
        /// </summary>
        public SToolbarButtonBase.SToolBarItemOverflow Overflow { get; set; } = SToolbarButtonBase.SToolBarItemOverflow.Never;

        /// <summary>
        /// Determines whether the button should have a shadow.
        /// </summary>
        public bool Shadow { get; set; } = true;

        /// <summary>
        /// When false the button is rendered but cannot be clicked.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Identifier for the button.
        /// </summary>
        public SDialogButtonId ButtonId { get; set; } = SDialogButtonId.btnOk;

        /// <summary>
        /// Indicates if the button is primary, secondary, Danger, custom or Default.
        /// </summary>
        public SDialogButtonType ButtonType { get; set; } = SDialogButtonType.btnWhite;

        /// <summary>
        /// Get minimum button width style.
        /// </summary>
        /// <returns></returns>
        public string GetMinWidthStyle()
        {
            // Produces class names such as "s-button-min-width-80"; an enum value without a case
            // yields an empty string, so no minimum width class is applied.
            var prefix = "s-button-min-width-";
            return MinWidth switch
            {
                SDialogButtonMinWidth.MinWidth60 => $"{prefix}60",
                SDialogButtonMinWidth.MinWidth80 => $"{prefix}80",
                SDialogButtonMinWidth.MinWidth100 => $"{prefix}100",
                SDialogButtonMinWidth.MinWidth120 => $"{prefix}120",
                SDialogButtonMinWidth.MinWidth140 => $"{prefix}140",
                _ => string.Empty
            };
        }

        /// <summary>
        /// Get button onfill style.
        /// </summary>
        /// <returns></returns>
        public string GetButtonFillMode()
        {
            // Any unmapped fill mode falls back to "solid", the same as the default.
            return FillMode switch
            {
                SDialogButtonFillMode.Flat => "flat",
                SDialogButtonFillMode.Outline => "outline",
                SDialogButtonFillMode.Link => "link",
                SDialogButtonFillMode.Solid => "solid",
                _ => "solid"
            };
        }

        /// <summary>
        /// Decides whether the button acts as the form's submit button. PreventSubmit wins over
        /// everything, so a button with both flags set never submits.
        /// </summary>
        public bool IsSubmitButton()
        {
            if (PreventSubmit ?? false)
                return false;

            // Ok, Confirm and the enum's default value count as submit buttons even when Submit is
            // left null, so a button created without a ButtonId submits unless PreventSubmit is
            // set.
            return (Submit ?? false) ||
                   ButtonId == SDialogButtonId.btnConfirm ||
                   ButtonId == default ||
                   ButtonId == SDialogButtonId.btnOk;
        }

        /// <summary>
        /// Both Cancel and No are treated as dismissing the dialog; Close buttons built by
        /// SDialogOptions also use btnCancel and so count here.
        /// </summary>
        public bool IsCancelButton()
        {
            return ButtonId == SDialogButtonId.btnCancel
                || ButtonId == SDialogButtonId.btnNo;
        }
    }
}
