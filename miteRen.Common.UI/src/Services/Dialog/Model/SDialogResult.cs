/*
 * Carries the outcome of a closed dialog: optional data with its runtime type, a cancelled flag
 * and the button that closed it. HasConfirmed is true only for a non-cancelled result whose button
 * has the Confirm id.
 */
using System;

namespace miteRen.Common.UI.Services.Dialog.Model
{
    public class SDialogResult
    {
        public object Data { get; }
        public Type DataType { get; }
        public bool Cancelled { get; }
        public SDialogButton BtnId { get; set; }

        /// <summary>
        /// Indicates whether the dialog was confirmed and closed by Ok button.
        /// This is useful for checking if the dialog was not cancelled and closed.
        /// </summary>
        public bool HasConfirmed => !Cancelled && BtnId is not null && BtnId.ButtonId == SDialogButtonId.btnConfirm;


        protected internal SDialogResult(object data, Type resultType, bool cancelled, SDialogButton DialogButton = null)
        {
            Data = data;
            DataType = resultType;
            Cancelled = cancelled;
            BtnId = DialogButton;
        }

        public static SDialogResult Ok<T>(T result)
        {
            // DataType comes from the value's runtime type, so a null result leaves it null.
            return new SDialogResult(result, result?.GetType(), false);
        }

        public static SDialogResult Ok<T>(SDialogButton dialogButton)
        {
            return new SDialogResult(null, null, false, dialogButton);
        }

        public static SDialogResult Ok<T>(T result, SDialogButton dialogButton)
        {
            return new SDialogResult(result, result?.GetType(), false, dialogButton);
        }

        public static SDialogResult Cancel()
        {
            // Cancel sets DataType to object and attaches no button, so HasConfirmed is false.
            return new SDialogResult(null, typeof(object), true);
        }
    }
}
