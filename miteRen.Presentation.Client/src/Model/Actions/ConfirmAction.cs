/*
 * Decides when the confirm command may run on the register screen and what it does there.
 * OnBeforeExecute copies the shared static register state into the State field and checks it
 * against the invoice or delivery-note view model passed as context. OnExecute then branches on
 * that stored State. From the finished-invoice state it sends the view model back to ReadyToEdit;
 * otherwise it either confirms the invoice or starts a new delivery note. A context of any other
 * type disables the action and is ignored on execute.
 */
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;

namespace miteRen.Presentation.Client.Model.Actions
{
    public class ConfirmAction : PosAction
    {
        /// <summary>
        /// Copy of the register state. OnExecute reads this copy, not the live static value, so it
        /// acts on whatever the latest OnBeforeExecute call saw, or on the value taken at
        /// construction if that call has not happened yet.
        /// </summary>
        private Core.Application.Client.Common.RegisterInvoiceState State = RegisterStateViewModel.RegisterState;

        public ConfirmAction(IPosAction action) : base(action)
        {
        }

        public override Task<bool> OnBeforeExecute(object context)
        {
            State = RegisterStateViewModel.RegisterState;

            if (context is RegisterInvoiceViewModel invoiceViewModel)
            {
                // Invoice context: for example, State InvoiceFinished while Syncing is true gives
                // false unless the last-finished panel is shown, while State ReadyToCreateNew
                // gives true whatever the panel or sync flag.
                return Task.FromResult(
                    (invoiceViewModel is not null && State == Core.Application.Client.Common.RegisterInvoiceState.InvoiceFinished && !invoiceViewModel.Syncing) ||
                    (invoiceViewModel is not null && invoiceViewModel.ShowLastFinishedDocumentPanel) ||
                    State == Core.Application.Client.Common.RegisterInvoiceState.ReadyToCreateNew);
            }
            else if (context is RegisterDeliveryNoteViewModel deliveryNoteViewModel)
            {
                // Delivery notes accept the finished-invoice state with no sync check, and
                // DeliveryNoteFinished in place of ReadyToCreateNew.
                return Task.FromResult(
                    (deliveryNoteViewModel is not null && State == Core.Application.Client.Common.RegisterInvoiceState.InvoiceFinished) ||
                    (deliveryNoteViewModel is not null && deliveryNoteViewModel.ShowLastFinishedDocumentPanel) ||
                    State == Core.Application.Client.Common.RegisterInvoiceState.DeliveryNoteFinished);
            }

            return Task.FromResult(false);
        }

        public override async Task OnExecute(object context)
        {
            // Any exception thrown by the view-model calls below is caught and dropped, so the
            // returned task still completes normally.
            try
            {
                if (context is RegisterInvoiceViewModel invoiceViewModel)
                {
                    if (invoiceViewModel is not null)
                    {
                        // With a finished invoice, confirming only returns the screen to editing.
                        if (State == Core.Application.Client.Common.RegisterInvoiceState.InvoiceFinished)
                        {
                            await invoiceViewModel.GoToState(Core.Application.Client.Common.RegisterInvoiceState.ReadyToEdit);
                        }
                        else
                        {
                            bool allowReadyToEdit = invoiceViewModel.ShowLastFinishedDocumentPanel ||
                                State == Core.Application.Client.Common.RegisterInvoiceState.ReadyToCreateNew;

                            // This only restricts confirmation in the LogIn state. There it passes
                            // only in PIN focus mode with the password textbox not focused, and
                            // short-circuit evaluation means the focus query is awaited only in
                            // that case. Example: LogIn, PIN mode and a focused password box give
                            // false, so OnOkInvoice is skipped.
                            var allowButtonConfirmOnLogin = State != Core.Application.Client.Common.RegisterInvoiceState.LogIn ||
                                (invoiceViewModel.LoginFocusMode == Common.Enumerations.LoginFocusMode.PIN && !await invoiceViewModel.IsTextboxPasswordFocused());

                            if (allowReadyToEdit && allowButtonConfirmOnLogin)
                            {
                                await invoiceViewModel.OnOkInvoice();
                            }
                        }
                    }
                }
                else if (context is RegisterDeliveryNoteViewModel deliveryNoteViewModel)
                {
                    if (deliveryNoteViewModel is not null)
                    {
                        if (State == Core.Application.Client.Common.RegisterInvoiceState.InvoiceFinished)
                        {
                            await deliveryNoteViewModel.GoToState(Core.Application.Client.Common.RegisterInvoiceState.ReadyToEdit);
                        }
                        else if (deliveryNoteViewModel.ShowLastFinishedDocumentPanel || State == Core.Application.Client.Common.RegisterInvoiceState.DeliveryNoteFinished)
                        {
                            // When there is no last-finished info object, the null-coalescing
                            // falls back to a completed task and nothing happens.
                            await (deliveryNoteViewModel.RegisterLastDeliveryNoteFinishedInfo?.OnNewClicked() ?? Task.CompletedTask);
                        }
                    }
                }
            }
            catch { }
        }
    }
}
