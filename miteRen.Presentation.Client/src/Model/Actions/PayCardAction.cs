/*
 * Issues the current invoice with card payment. The action is available while items are being
 * added or deleted or a PIN is being entered, and only when the invoice has at least one item.
 * Execution checks the items again before pressing the model's issue-invoice button.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Model.Actions
{
	public class PayCardAction : PosAction
	{
        public PayCardAction(IPosAction action) : base(action)
        {
        }

		public override Task<bool> OnBeforeExecute(object context)
        {
            try
            {
                // A non-invoice context throws on the cast and a null document throws on Items;
                // both land in the catch and give false.
                var InvoiceModel = (RegisterInvoiceViewModel)context;
                if (InvoiceModel != null)
                {
                    return Task.FromResult((
                    RegisterStateViewModel.RegisterState == RegisterInvoiceState.ADDITEM
                    || RegisterStateViewModel.RegisterState == RegisterInvoiceState.DELETED
                    || RegisterStateViewModel.RegisterState == RegisterInvoiceState.ENTER_PIN)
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

                if (InvoiceModel != null && InvoiceModel.Document.Items.Any())
                {
                    // A missing button gives a completed task, so nothing is issued.
                    await (InvoiceModel.IssueInvoiceButton?.OnClicked(PaymentMethod.Card) ?? Task.CompletedTask);
                }
            }
            catch
            {
            }
        }
    }
}
