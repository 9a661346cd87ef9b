/*
 * Opens the invoice discount dialog while items are being added, then brings the legal-person
 * discount table and every item's totals up to date. It reads the shared register state to decide
 * availability and expects an invoice view model as context.
 */
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Model.Actions
{
	public class OpenDiscountDialogAction : PosAction
	{
        public OpenDiscountDialogAction(IPosAction action) : base(action)
        {
        }

        public override Task<bool> OnBeforeExecute(object context)
        {
            try
            {
                return Task.FromResult(RegisterStateViewModel.RegisterState == RegisterInvoiceState.ADDITEM
                    && RegisterStateViewModel.RegisterState != RegisterInvoiceState.DELETED);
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
                // The refresh and the recalculation follow the awaited dialog, so they run only
                // once it has finished; a wrongly typed context throws and is swallowed.
                RegisterInvoiceViewModel InvoiceModel = (RegisterInvoiceViewModel)context;
                if (InvoiceModel != null)
                {
                    await InvoiceModel.OpenDiscountDialog();
                    await (InvoiceModel.InvoiceLegalPersonDiscountTable?.Refresh() ?? Task.CompletedTask);
                    InvoiceModel.RecalculateAllInvoiceItems();
                }
            }
            catch
            {
            }
        }
    }
}
