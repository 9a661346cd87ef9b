/*
 * Sends an open-register request from either the invoice screen or the delivery-note screen.
 * Availability needs the model's DrawerEnabled flag plus a state suited to that kind of document,
 * read from the shared RegisterStateViewModel. Execution dispatches on the same two context types,
 * and errors in either step yield false or are swallowed.
 */
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;

namespace miteRen.Presentation.Client.Model.Actions
{
	public class OpenRegisterAction : PosAction
	{
        public OpenRegisterAction(IPosAction action) : base(action)
        {
        }

		public override Task<bool> OnBeforeExecute(object context)
        {
            try
            {
                // For invoices, an active technical correction satisfies the state part, but
                // DrawerEnabled must still be true: for example, ADDITEM with the drawer disabled
                // gives false.
                if (context is RegisterInvoiceViewModel invoiceModel)
                {
                    if (invoiceModel != null)
                        return Task.FromResult(invoiceModel.DrawerEnabled
                            && (RegisterStateViewModel.RegisterState == RegisterInvoiceState.ADDITEM
                            || RegisterStateViewModel.RegisterState == RegisterInvoiceState.DELETED
                            || RegisterStateViewModel.RegisterState == RegisterInvoiceState.ENDRECEIPT_NONCASH
                            || RegisterStateViewModel.RegisterState == RegisterInvoiceState.ENDRECEIPT_CASH
                            || RegisterStateViewModel.IsTechnicalCorrection
                            || RegisterStateViewModel.RegisterState == RegisterInvoiceState.ATTACHED_ORDER_ITEM));
                }
                else if (context is RegisterDeliveryNoteViewModel deliveryNoteViewModel)
                {
                    // Delivery notes accept their own ADDITEM_DELIVERY, DELETED_DELIVERY and
                    // ATTACHED_ORDER_ITEM_DELIVERY states, plus ENDRECEIPT_NONCASH or an active
                    // technical correction.
                    if (deliveryNoteViewModel != null)
                        return Task.FromResult(deliveryNoteViewModel.DrawerEnabled
                            && (RegisterStateViewModel.RegisterState == RegisterInvoiceState.ADDITEM_DELIVERY
                            || RegisterStateViewModel.RegisterState == RegisterInvoiceState.DELETED_DELIVERY
                            || RegisterStateViewModel.RegisterState == RegisterInvoiceState.ENDRECEIPT_NONCASH
                            || RegisterStateViewModel.IsTechnicalCorrection
                            || RegisterStateViewModel.RegisterState == RegisterInvoiceState.ATTACHED_ORDER_ITEM_DELIVERY));
                }

                // Any other context type, or null, leaves the action unavailable.
                return Task.FromResult(false);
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
                // This uses the same type dispatch as the check above; an unmatched context does
                // nothing.
                if (context is RegisterInvoiceViewModel invoiceModel)
                {
                    if (invoiceModel != null)
                        await invoiceModel.OpenRegisterRequest();
                }
                else if (context is RegisterDeliveryNoteViewModel deliveryNoteViewModel)
                {
                    if (deliveryNoteViewModel != null)
                        await deliveryNoteViewModel.OpenRegisterRequest();
                }
            }
            catch
            {
            }
        }
    }
}
