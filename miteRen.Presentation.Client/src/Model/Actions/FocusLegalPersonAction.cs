/*
 * Moves keyboard focus to the legal person search of the invoice or delivery note screen. Whether
 * the shortcut is enabled depends only on the shared register state, and the execute step picks
 * the screen from the context's view model type.
 */
using miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using System;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Model.Actions
{
    public class FocusLegalPersonAction : PosAction
    {
        public FocusLegalPersonAction(IPosAction action) : base(action)
        {
        }

        /// <summary>
        /// Enabled in the Invoice, InvoiceFinished, DeliveryNote and DeliveryNoteFinished states.
        /// The context is not inspected, so the check can pass for a context that OnExecute then
        /// ignores.
        /// </summary>
        public override Task<bool> OnBeforeExecute(object? context)
        {
            try
            {
                return Task.FromResult((RegisterStateViewModel.RegisterState == RegisterInvoiceState.Invoice || RegisterStateViewModel.RegisterState == RegisterInvoiceState.InvoiceFinished || RegisterStateViewModel.RegisterState == RegisterInvoiceState.DeliveryNote || RegisterStateViewModel.RegisterState == RegisterInvoiceState.DeliveryNoteFinished));
            }
            catch
            {
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Contexts of any other type do nothing, and exceptions from the focus calls are caught
        /// and dropped.
        /// </summary>
        public override async Task OnExecute(object? context)
        {
            try
            {
                if (context is RegisterInvoiceViewModel model)
                {
                    if (model != null)
                    {
                        await model.FocusLegalPersonSearch();
                    }
                }
                else if (context is RegisterDeliveryNoteViewModel dn)
                {
                    if (dn != null)
                    {
                        await dn.FocusLegalPersonSearch();
                    }
                }
            } catch
            {

            }
        }
    }
}
