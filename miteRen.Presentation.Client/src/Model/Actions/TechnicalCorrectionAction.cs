/*
 * Starts a technical correction of an already issued invoice behind an admin authorization dialog.
 * OnBeforeExecute resolves the invoice from the register's issued-invoices navigation state and,
 * in NEWRECEIPT or ENTER_CODE_DEBUG, asks for authorization. OnExecute resolves the invoice again,
 * reloads locally sourced invoices through the mediator, and moves the register to ENTER_PIN
 * carrying the invoice. Both steps expect an invoice view model as context.
 */
using Microsoft.Extensions.Localization;

using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Localization.Shared;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Shared.Components;
using Microsoft.AspNetCore.Components;

using miteRen.Common.UI.Services.Dialog.Model;

namespace miteRen.Presentation.Client.Model.Actions
{
	public class TechnicalCorrectionAction : PosAction
	{
        public TechnicalCorrectionAction(IPosAction action) : base(action)
        {
        }

		public override async Task<bool> OnBeforeExecute(object context)
        {
            var InvoiceModel = (RegisterInvoiceViewModel)context;

            if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.NEWRECEIPT ||
            RegisterStateViewModel.RegisterState == RegisterInvoiceState.ENTER_CODE_DEBUG)
            {
                // Without a selected invoice no dialog is shown, and the action stays unavailable.
                var invoiceToCorrect = GetInvoiceToCorrect(InvoiceModel);

                if (invoiceToCorrect != null)
                {
                    var dialogResult = await InvoiceModel.DialogService.Show<AdminModeAuthorizationDialogContent>(
                        InvoiceModel.Loc.GetAdminPanelDialogTitle(),
                        param =>
                        {
                        },
                        opt =>
                        {
                            opt.EnterConfirms = true;
                            opt.AddConfirmCancelButton(null, null, false);
                            opt.Width = "350px";
                        }).Result;

                    // Only the OK button with non-null data enables the action, and the data
                    // itself is the verdict; cancelling, closing or returning no data gives false.
                    if (dialogResult != null && dialogResult.BtnId != null && dialogResult.BtnId.ButtonId == SDialogButtonId.OK && dialogResult.Data != null)
                    {
                        return (bool)dialogResult.Data;
                    }
                }
            }
            return false;
        }

        public override async Task OnExecute(object context)
        {
            await base.OnExecute(context);

            var invoiceModel = (RegisterInvoiceViewModel)context;
            var invoiceToCorrect = GetInvoiceToCorrect(invoiceModel);

            if (invoiceToCorrect != null)
            {
                // Only local invoices with a non-empty Id are reloaded, so the correction starts
                // from the copy GetInvoiceQuery returns rather than the one held in navigation
                // state.
                bool needsFreshFetch = invoiceToCorrect.InvoiceSource == InvoiceSource.Local && !string.IsNullOrEmpty(invoiceToCorrect.Id);

                if (needsFreshFetch)
                {
                    var query = new GetInvoiceQuery
                    {
                        Id = invoiceToCorrect.Id
                    };

                    var result = await invoiceModel.Mediator.Send(query);
                    // If the query fails or returns no data, the navigation-state invoice is used
                    // unchanged.
                    if (result?.Succeeded == true && result.Data != null)
                    {
                        invoiceToCorrect = result.Data;
                    }
                }

                // The invoice is handed to the ENTER_PIN state in a dictionary under the key
                // InvoiceToCorrect.
                await invoiceModel.GoToState(RegisterInvoiceState.ENTER_PIN, true, new Dictionary<string, object>
                {
                    { "InvoiceToCorrect", invoiceToCorrect }
                });
            }
        }

        /// <summary>
        /// Prefers InvoiceToCorrect over SelectedInvoice; a missing navigation container or state
        /// yields null, which both callers treat as nothing to correct.
        /// </summary>
        private static InvoiceDto GetInvoiceToCorrect(RegisterInvoiceViewModel invoiceModel)
        {
            var navState = invoiceModel.RegisterNavigationContainer?.RegisterNavigationIssuedInvoicesState;
            return navState?.InvoiceToCorrect ?? navState?.SelectedInvoice;
        }
    }
}
