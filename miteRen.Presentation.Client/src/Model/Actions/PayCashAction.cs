/*
 * Issues the current invoice with cash payment through the model's issue-invoice button. It is
 * available in the ADDITEM, DELETED or ENTER_PIN state when the document holds items. Only invoice
 * contexts qualify, and exceptions give false or are swallowed.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Model.Actions
{
	public class PayCashAction : PosAction
	{
        public PayCashAction(IPosAction action) : base(action)
        {
        }

		public override Task<bool> OnBeforeExecute(object context)
        {
            try
            {
                // Pattern matching rejects null and other types without throwing; Count != 0 is
                // the item test, so an empty document gives false.
                if (context is RegisterInvoiceViewModel InvoiceModel)
                {
                    return Task.FromResult((
                    RegisterStateViewModel.RegisterState == RegisterInvoiceState.ADDITEM
                    || RegisterStateViewModel.RegisterState == RegisterInvoiceState.DELETED
                    || RegisterStateViewModel.RegisterState == RegisterInvoiceState.ENTER_PIN)
                    && InvoiceModel.Document.Items.Count != 0);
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
                // No item count is tested here; a missing button leaves a completed task and
                // nothing is issued.
                if (context is RegisterInvoiceViewModel InvoiceModel)
                {
                    await (InvoiceModel.IssueInvoiceButton?.OnClicked(PaymentMethod.Cash) ?? Task.CompletedTask);
                }
            }
            catch
            {
            }
        }
    }
}
