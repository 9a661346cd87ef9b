/*
 * Decides whether the finish-document shortcut may run, then moves the register on. An invoice in
 * progress goes to the payment state, a finished invoice is replaced by a new one, and a delivery
 * note is issued through its button. OnBeforeExecute reads the shared static
 * RegisterStateViewModel.RegisterState and copies it into the State field. OnExecute branches on
 * that copy rather than on a fresh read, so it acts on the state seen at the last check.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models;
using miteRen.Common.Models.Actions;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Model.Actions
{
    public class FinishDocumentAction : PosAction
    {
        /// <summary>
        /// Snapshot of the register state, taken at construction and refreshed by each
        /// OnBeforeExecute call.
        /// </summary>
        private RegisterInvoiceState State = RegisterStateViewModel.RegisterState;

        public FinishDocumentAction(IPosAction action) : base(action)
        {
        }

        /// <summary>
        /// An invoice context is allowed in any state except CreateDocument and PaymentCustomized,
        /// but in the Invoice state only when the document has at least one item. An empty invoice
        /// in state Invoice therefore returns false, while InvoiceFinished returns true. A delivery
        /// note context is allowed in any state except CreateDeliveryNote, with the same non-empty
        /// rule for the DeliveryNote state. Any other context returns false.
        /// </summary>
        public override Task<bool> OnBeforeExecute(object? context)
        {
            State = RegisterStateViewModel.RegisterState;

            if (context is RegisterInvoiceViewModel model)
            {
                if (model != null)
                {
                    if (RegisterStateViewModel.RegisterState != RegisterInvoiceState.CreateDocument && RegisterStateViewModel.RegisterState != RegisterInvoiceState.PaymentCustomized)
                    {
                        if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.Invoice && !model.Document.Items.Any())
                        {
                            return Task.FromResult(false);
                        }
                        return Task.FromResult(true);
                    }
                }
            }
            else if (context is RegisterDeliveryNoteViewModel dn)
            {
                if (dn != null)
                {
                    if (RegisterStateViewModel.RegisterState != RegisterInvoiceState.CreateDeliveryNote)
                    {
                        if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.DeliveryNote && !dn.Document.Items.Any())
                        {
                            return Task.FromResult(false);
                        }
                        return Task.FromResult(true);
                    }
                }
            }

            return Task.FromResult(false);
        }

        /// <summary>
        /// Exceptions from any step are caught and dropped, so a failure ends the action quietly
        /// and the later steps of that branch do not run.
        /// </summary>
        public override async Task OnExecute(object? context)
        {
            try
            {
                if (context is RegisterInvoiceViewModel model)
                {
                    if (model != null)
                    {
                        if (State == RegisterInvoiceState.Invoice)
                        {
                            // Negative quantities need a reference to the invoice being voided. If
                            // the dialog returns null, nothing is changed and the method returns
                            // at the end of the Invoice branch without entering payment.
                            if (model.ShouldShowConnectionDialogForNegativeQuantity())
                            {
                                InvoiceVoidConnectionModel? data = await model.PosDialogService.GetInvoiceVoidConnectDialog();
                                if (data != null)
                                {
                                    model.Document.RefInvoiceStorage = RefInvoiceStorage.Device;
                                    model.Document.RefInvoiceNumber = data.Number;
                                    model.Document.RefInvoiceYear = data.SelectedYear;
                                    model.Document.RefInvoiceBusinessPremiseId = data.BusinessPremise;
                                    model.Document.RefInvoiceElectroniceDeviceId = data.ElectronicDevice;
                                    model.Document.RefInvoiceIssueDateTime = data.SelectedDate;

                                    // Wait for recalculations to finish before entering the payment state
                                    await model.WaitForRecalculationBeforePaymentState();

                                    // The payment summary is given the same total that the payment
                                    // methods work against.
                                    model.PaymentMethodsModel.Price = model.GetInvoiceSummary();
                                    model.PaymentSummaryModel.Price = model.PaymentMethodsModel.Price;

                                    // Persist void reference
                                    model.Document.LegalPerson = model.Document.ToLegalPersonDto();
                                    // Marks the document as being voided before UpdateVoidRef
                                    // stores it, so the saved reference carries this status
                                    // together with the legal person set just above.
                                    model.Document.VoidStatus = InvoiceVoidStatus.Voiding;
                                    await model.UpdateVoidRef(model.Document);

                                    await model.GoToState(RegisterInvoiceState.PaymentCustomized);
                                    return;
                                }
                            }
                            else
                            {
                                // Wait for recalculations to finish before entering the payment state
                                await model.WaitForRecalculationBeforePaymentState();
                                // Same price and legal person preparation as the void path, but no
                                // reference or void status is stored.
                                model.PaymentMethodsModel.Price = model.GetInvoiceSummary();
                                model.PaymentSummaryModel.Price = model.PaymentMethodsModel.Price;
                                model.Document.LegalPerson = model.Document.ToLegalPersonDto();
                                await model.GoToState(RegisterInvoiceState.PaymentCustomized);
                            }
                            return;
                        }
                        else if (State == RegisterInvoiceState.InvoiceFinished)
                        {
                            if (model != null)
                            {
                                // Starts a fresh document, then clears the record of the last
                                // printed invoice.
                                await model.InitializeNewDocument(true, null, true, afterDelete: true);
                                await model.ClearLastPrintedInvoice();
                            }
                            return;
                        }
                    }
                }
                else if (context is RegisterDeliveryNoteViewModel dn)
                {
                    if (dn != null)
                    {
                        // A delivery note is finished by invoking the issue button's click
                        // handler. Unlike the invoice branch, this does not look at State, and
                        // nothing happens when the button is null.
                        if (dn.IssueDeliveryNoteButton != null) await dn.IssueDeliveryNoteButton.OnClicked();
                    }
                }
            } catch
            {

            }
        }
    }
}
