/*
 * Opens the item discount dialog from an invoice or a delivery note, in the same four adding and
 * deleting states as removing the last item. The state test reads only the shared
 * RegisterStateViewModel, while execution calls ShowItemDiscountDialog on whichever model type the
 * context turns out to be.
 */
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;

namespace miteRen.Presentation.Client.Model.Actions
{
	public class SetLastItemDiscountAction : PosAction
	{
        public SetLastItemDiscountAction(IPosAction action) : base(action)
        {
        }

		public override Task<bool> OnBeforeExecute(object context)
        {
            try
            {
                // Any of the four states gives true; every other state, NEWRECEIPT included, gives
                // false.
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
                // Both models get a null first argument and the string "DiscountPercent"; other
                // context types do nothing, and any exception is discarded.
                if (context is RegisterInvoiceViewModel invoiceModel)
                {
                    if (invoiceModel != null)
                        await invoiceModel.ShowItemDiscountDialog(null, "DiscountPercent");
                }
                else if (context is RegisterDeliveryNoteViewModel deliveryNoteViewModel)
                {
                    if (deliveryNoteViewModel != null)
                        await deliveryNoteViewModel.ShowItemDiscountDialog(null, "DiscountPercent");
                }
            }
            catch
            {
            }
        }
    }
}
