/*
 * A Blazor payment field that confirms an amount for a POS terminal in one of three ways: from the
 * Enter key in its text box, from a keypad value, or from a dialog chosen by the current input
 * mode. Each way sets BlockInput and reports it through BlockInputChanged. It then passes the
 * amount to OnValueConfirmed together with a callback that clears the block. BlockInput, Value and
 * DecimalValue are inherited state shared by all three ways.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Model;
using miteRen.Presentation.Client.Services;
using System;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod
{
    /// <summary>
    /// Provides support for a POS terminal payment method, allowing users to enter or select payment values via
    /// keyboard or keypad input modes.
    /// </summary>
    /// <remarks>The component adapts its input interface based on the device's configured input mode,
    /// presenting either a keypad or keyboard entry method. It manages input blocking during value confirmation and
    /// raises an event when a value is confirmed. Inject required services for dialog and localization support before
    /// use.</remarks>
    public partial class PosTerminalPaymentMethod : BasePaymentMethodField
    {
        [Inject]
        private IPosInputModeService InputService { get; set; }

        [Inject]
        private ISDialogService DialogService { get; set; }

        [Inject]
        private ClientLocalizer Loc { get; set; }

        /// <summary>
        /// The handler gets the confirmed amount and a callback. Input stays blocked until the
        /// handler invokes that callback, which resets BlockInput and notifies the parent.
        /// </summary>
        [Parameter]
        public Func<decimal, EventCallback, Task> OnValueConfirmed { get; set; }

        protected override string FieldId => "PosTerminalTextBox";

        /// <summary>
        /// Confirms the keypad value directly. A null decimal becomes 0.
        /// </summary>
        private async Task OnKeypadValueConfirmed(NumericKeyPadValue value)
        {
            // Ignores a second confirmation, such as a double tap, while an earlier one is still
            // pending.
            if (!BlockInput)
            {
                BlockInput = true;
                // The block is reported before the handler runs, so the parent can see it while
                // confirmation is in progress.
                await BlockInputChanged.InvokeAsync(BlockInput);
                await (OnValueConfirmed?.Invoke(value.ValueAsDecimal ?? 0, EventCallback.Factory.Create(this, () =>
                {
                    BlockInput = false;
                    return BlockInputChanged.InvokeAsync(BlockInput);
                })) ?? Task.CompletedTask);
            }
        }

        /// <summary>
        /// Only Enter and NumpadEnter confirm, matched by physical key code. Any other key is left
        /// to the text box, and the amount sent is the current DecimalValue.
        /// </summary>
        private async Task KeyHandler(KeyboardEventArgs e)
        {
            if (!BlockInput)
            {
                if (e.Code.Equals("Enter") || e.Code.Equals("NumpadEnter"))
                {
                    BlockInput = true;
                    await BlockInputChanged.InvokeAsync(BlockInput);
                    await (OnValueConfirmed?.Invoke(DecimalValue, EventCallback.Factory.Create(this, () =>
                    {
                        BlockInput = false;
                        return BlockInputChanged.InvokeAsync(BlockInput);
                    })) ?? Task.CompletedTask);
                }
            }
        }

        /// <summary>
        /// Asks for a new amount in a dialog. Touch mode gets a keypad, and every other mode gets a
        /// numeric field, both seeded with the current DecimalValue and capped at MaxValue.
        /// </summary>
        private async Task SetNewValue()
        {
            NumericKeyPadValue valueFromKeyboard;
            if (InputService.InputMode == PosInputMode.Touch)
            {
                valueFromKeyboard = await DialogService.ShowKeyPad(
                    Loc.GetInvoicesEnterValue(),
                    DecimalValue,
                    2,
                    0,
                    MaxValue,
                    dialogOptions: new Action<SDialogOptions>(d =>
                    {
                        // Lets the Enter key confirm the keypad dialog.
                        d.EnterConfirms = true;
                    }));
                // A null result means the dialog closed without a value, so the field and the
                // block stay unchanged.
                if (valueFromKeyboard is not null)
                {
                    BlockInput = true;
                    await BlockInputChanged.InvokeAsync(BlockInput);

                    // Value and DecimalValue are updated before the handler runs, so it sees the
                    // new amount. Null text becomes empty and a null decimal becomes 0.
                    Value = valueFromKeyboard.ValueAsText ?? string.Empty;
                    DecimalValue = valueFromKeyboard.ValueAsDecimal ?? 0;

                    await (OnValueConfirmed?.Invoke(DecimalValue, EventCallback.Factory.Create(this, () =>
                    {
                        BlockInput = false;
                        return BlockInputChanged.InvokeAsync(BlockInput);
                    })) ?? Task.CompletedTask);
                }
            }
            else
            {
                // This dialog gets no options, unlike the keypad, which has Enter confirmation
                // turned on.
                valueFromKeyboard = await DialogService.ShowNumericField(
                    Loc.GetInvoicesEnterValue(),
                    DecimalValue,
                    2,
                    0,
                    MaxValue);
                if (valueFromKeyboard is not null)
                {
                    BlockInput = true;
                    await BlockInputChanged.InvokeAsync(BlockInput);

                    Value = valueFromKeyboard.ValueAsText ?? string.Empty;
                    DecimalValue = valueFromKeyboard.ValueAsDecimal ?? 0;

                    // Same confirmation sequence as the touch path, sending the amount just
                    // stored.
                    await (OnValueConfirmed?.Invoke(DecimalValue, EventCallback.Factory.Create(this, () =>
                    {
                        BlockInput = false;
                        return BlockInputChanged.InvokeAsync(BlockInput);
                    })) ?? Task.CompletedTask);
                }
            }
        }
    }
}
