/*
 * Issues the current invoice as a POS-terminal payment through the issue-invoice button.
 * Availability is limited to ADDITEM and DELETED, so unlike the card and cash actions the
 * ENTER_PIN state does not qualify, and the invoice must contain items.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Model.Actions
{
	public class PayPOSAction : PosAction
	{
        public PayPOSAction(IPosAction action) : base(action)
        {
        }

		public override Task<bool> OnBeforeExecute(object context)
        {
            try
            {
                // A failed cast or a null document throws, and the catch turns that into false; a
                // null context casts to null and falls through to false.
                var InvoiceModel = (RegisterInvoiceViewModel)context;
                if (InvoiceModel != null)
                {
                    return Task.FromResult((
                    RegisterStateViewModel.RegisterState == RegisterInvoiceState.ADDITEM
                    || RegisterStateViewModel.RegisterState == RegisterInvoiceState.DELETED)
                    && InvoiceModel.Document.Items.Any());
                }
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
                var InvoiceModel = (RegisterInvoiceViewModel)context;

                // The items are tested again, so an empty document issues nothing.
                if (InvoiceModel != null && InvoiceModel.Document.Items.Any())
                {
                    await (InvoiceModel.IssueInvoiceButton?.OnClicked(PaymentMethod.PosTerminal) ?? Task.CompletedTask);
                }
            }
            catch
            {
            }
        }
    }
}
