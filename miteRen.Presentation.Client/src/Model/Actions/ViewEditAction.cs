/*
 * Switches an invoice or a delivery note into view-editing mode. The action is always allowed:
 * OnBeforeExecute awaits the base OnExecute and then returns true. OnExecute awaits the base step
 * again and then calls SetViewEditing on whichever model the context is.
 */
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;

namespace miteRen.Presentation.Client.Model.Actions
{
	public class ViewEditAction : PosAction
	{
        public ViewEditAction(IPosAction action) : base(action)
        {
        }

		public override async Task<bool> OnBeforeExecute(object context)
        {
            await base.OnExecute(context);
            return true;
        }

        public override async Task OnExecute(object context)
        {
            await base.OnExecute(context);

            // Other context types, null included, get only the base step.
            if (context is RegisterInvoiceViewModel invoiceModel)
            {
                await invoiceModel.SetViewEditing();
            }
            else if (context is RegisterDeliveryNoteViewModel deliveryNoteViewModel)
            {
                await deliveryNoteViewModel.SetViewEditing();
            }
        }
    }
}
