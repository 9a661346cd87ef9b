/*
 * Starts a fresh document on the register screen when the register is not already on a new receipt
 * and no technical correction is under way. OnBeforeExecute decides from the shared static
 * RegisterStateViewModel and, for invoices, from the payment lock. OnExecute then reinitializes an
 * invoice or a delivery note, whichever the context is, and any failure in it is swallowed.
 */
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Model.Actions
{
	public class NewInvoiceAction : PosAction
	{
        public NewInvoiceAction(IPosAction action) : base(action)
        {
        }

		/// <summary>
		/// Invoice contexts also need the payment to be unlocked; any other context, null included,
		/// is judged on register state and the correction flag alone.
		/// </summary>
		public override Task<bool> OnBeforeExecute(object context)
        {
            if (context is RegisterInvoiceViewModel invoiceModel)
            {
                if (invoiceModel != null
                    && RegisterStateViewModel.RegisterState != RegisterInvoiceState.NEWRECEIPT
                    && !invoiceModel.InvoicePaymentLocked
                    && !RegisterStateViewModel.IsTechnicalCorrection)
                    return Task.FromResult(true);
            }
            else
            {
                if (RegisterStateViewModel.RegisterState != RegisterInvoiceState.NEWRECEIPT
                    && !RegisterStateViewModel.IsTechnicalCorrection)
                    return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        public override async Task OnExecute(object context)
        {
            try
            {
				if (context is RegisterInvoiceViewModel invoiceModel)
                {
                    if (invoiceModel != null)
                    {
                        // The first argument is true only when a document exists and has no items:
                        // zero items gives true, three items gives false, and no document gives
                        // false.
                        if (invoiceModel.Document != null)
                            await invoiceModel.InitializeNewDocument(!invoiceModel.Document.Items.Any(), "", true, false, true);
                        else
                            await invoiceModel.InitializeNewDocument(false, "", true, false, true);
                    }
                }
                else if (context is RegisterDeliveryNoteViewModel deliveryNoteViewModel)
                {
                    if (deliveryNoteViewModel != null)
                    {
                        if (deliveryNoteViewModel.Document != null)
                            await deliveryNoteViewModel.InitializeNewDocument(!deliveryNoteViewModel.Document.Items.Any(), "", true, false, true);
                        else
                            await deliveryNoteViewModel.InitializeNewDocument(false, "", true, false, true);

                        // Only delivery notes refresh their header afterwards; a missing header
                        // yields a completed task, so the await still succeeds.
                        await (deliveryNoteViewModel.RegisterHeader?.Refresh() ?? Task.CompletedTask);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
