/*
 * Runs only while the invoice view model shows its last finished document panel. Executing it
 * clears the last printed invoice and then runs the base action.
 */
using miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Presentation.Client.Model.Register;
using System;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Model.Actions
{
    public class FinishPaymentsAction : PosAction
    {
        public FinishPaymentsAction(IPosAction action) : base(action)
        {
        }

        public override Task<bool> OnBeforeExecute(object? context)
        {
            // Safe cast: a context that is not a RegisterInvoiceViewModel yields null and
            // returns false.
            var model = context as RegisterInvoiceViewModel;

            if (model != null)
            {
                return Task.FromResult(model.ShowLastFinishedDocumentPanel);
            }
            return Task.FromResult(false);
        }

        public override async Task OnExecute(object? context)
        {
            // Direct cast: a null context skips the clear, while a non-null context of another
            // type throws here.
            var model = (RegisterInvoiceViewModel?)context;
            model?.ClearLastPrintedInvoice();

            await base.OnExecute(context);
        }
    }
}
