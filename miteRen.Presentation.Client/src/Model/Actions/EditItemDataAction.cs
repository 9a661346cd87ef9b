/*
 * Gates and runs the command that opens the item edit dialog on the register screen.
 * OnBeforeExecute looks only at the shared static register state. OnExecute opens the dialog on
 * whichever supported view model is passed in, and catches and drops any exception.
 */
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;

namespace miteRen.Presentation.Client.Model.Actions
{
    public class EditItemDataAction : PosAction
    {
        public EditItemDataAction(IPosAction action) : base(action)
        {
        }

        public override Task<bool> OnBeforeExecute(object context)
        {
            try
            {
                // The context argument is ignored here. For example, ReadyToEdit enables the
                // action even for an unsupported context, and then OnExecute does nothing. Any
                // state outside these four, such as InvoiceFinished, gives false.
                return Task.FromResult(RegisterStateViewModel.RegisterState == Core.Application.Client.Common.RegisterInvoiceState.ReadyToEdit ||
                    RegisterStateViewModel.RegisterState == Core.Application.Client.Common.RegisterInvoiceState.ReadyToCreateNew ||
                    RegisterStateViewModel.RegisterState == Core.Application.Client.Common.RegisterInvoiceState.DraftReadyToEditDeliveryNote ||
                    RegisterStateViewModel.RegisterState == Core.Application.Client.Common.RegisterInvoiceState.DeliveryNoteFinished);
            }
            catch { return Task.FromResult(false); }
        }

        public override async Task OnExecute(object context)
        {
            try
            {
                // Both view model types get the same call with a null argument. Any other context
                // falls through with no effect.
                if (context is RegisterInvoiceViewModel invoiceViewModel)
                {
                    if (invoiceViewModel is not null)
                    {
                        await invoiceViewModel.ShowItemEditDialog(null);
                    }
                }
                else if (context is RegisterDeliveryNoteViewModel deliveryNoteViewModel)
                {
                    if (deliveryNoteViewModel is not null)
                    {
                        await deliveryNoteViewModel.ShowItemEditDialog(null);
                    }
                }
            }
            catch { }
        }
    }
}
