/*
 * Removes the most recent line from an invoice or a delivery note. Availability depends only on
 * the shared register state, which must be ADDITEM or DELETED for invoices or their _DELIVERY
 * counterparts, regardless of context type. Execution then picks the model by its type.
 */
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;

namespace miteRen.Presentation.Client.Model.Actions
{
	public class RemoveLastItemAction : PosAction
	{
        public RemoveLastItemAction(IPosAction action) : base(action)
        {
        }

		public override Task<bool> OnBeforeExecute(object context)
        {
            try
            {
                // All four states are accepted for either kind of document, since the context is
                // not examined here.
                return Task.FromResult(RegisterStateViewModel.RegisterState == RegisterInvoiceState.ADDITEM
                || RegisterStateViewModel.RegisterState == RegisterInvoiceState.DELETED
                || RegisterStateViewModel.RegisterState == RegisterInvoiceState.ADDITEM_DELIVERY
                || RegisterStateViewModel.RegisterState == RegisterInvoiceState.DELETED_DELIVERY);
            }
            catch
            {
                return Task.FromResult(false);
            }
        }

        public override async Task OnExecute(object context)
        {
            try
            {
                // A context of neither type, or null, makes this a no-op; exceptions from
                // RemoveLastItem are swallowed.
                if (context is RegisterInvoiceViewModel invoiceModel)
                {
                    if (invoiceModel != null)
                        await invoiceModel.RemoveLastItem();
                }
                else if (context is RegisterDeliveryNoteViewModel deliveryNoteViewModel)
                {
                    if (deliveryNoteViewModel != null)
                        await deliveryNoteViewModel.RemoveLastItem();
                }
            }
            catch
            {
            }
        }
    }
}
