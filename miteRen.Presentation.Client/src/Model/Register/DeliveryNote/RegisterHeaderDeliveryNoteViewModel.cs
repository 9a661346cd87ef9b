/*
 * Builds the header title and number text for a delivery note in the register. HeaderText chooses
 * a return or normal title, and fills it with the backend number and year, the draft name, or a
 * generated number, depending on status and register state. GenerateDeliveryNoteNumber joins the
 * current device's premise and device IDs with a note number, and asks the mediator for the next
 * draft number when the note has none. The constructor stores the localizer, note, item, app
 * context and mediator that these getters read.
 */
using miteRen.Presentation.Client.Model.DeliveryNote;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Core.Application.Client.Common;
using MediatR;
using miteRen.Core.Application.Client.Services;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote
{
    public class RegisterHeaderDeliveryNoteViewModel : RegisterHeaderViewModel<RegisterDeliveryNote>
    {
        #region Properties
        public IPosAppContext PosAppContext { get; }

        public override string HeaderText
        {
            get
            {
                if (RegisterStateViewModel.IsCompoundEdit)
                {
                    // Compound edit takes precedence over the note state. A name longer than 22
                    // characters is cut to its first 22, and a null item passes a null name to the
                    // localizer.
                    return Loc.GetInvoicesInvoiceCompound(DeliveryNoteItem?.Name.Length > 22 ? DeliveryNoteItem?.Name.Substring(0, 22) : DeliveryNoteItem?.Name).Trim();
                }

                if (Document != null)
                {
                    if (Document.IsReturn)
                    {
                        if (Document.DocumentStatus == DocumentStatus.Completed)
                        {
                            // A completed note, or one in the Payment or PayAndPost state, shows
                            // its backend number and year joined by a dot.
                            return Loc.GetDeliveryNotesDeliveryNoteReturnTitle($"{Document.DeliveryNoteBackendNumber}.{Document.Year}");
                        }
                        else if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.Payment || RegisterStateViewModel.RegisterState == RegisterInvoiceState.PayAndPost)
                        {
                            return Loc.GetDeliveryNotesDeliveryNoteReturnTitle($"{Document.DeliveryNoteBackendNumber}.{Document.Year}");
                        }
                        else
                        {
                            // In other states a non-empty draft name is preferred, and the
                            // generated number is the fallback.
                            return Loc.GetDeliveryNotesDeliveryNoteReturnTitle(!string.IsNullOrEmpty(Document.DraftName) ? Document.DraftName : DeliveryNoteNumber);
                        }
                    }
                    else
                    {
                        if (Document.DocumentStatus == DocumentStatus.Completed)
                        {
                            return Loc.GetDeliveryNotesDeliveryNoteTitle($"{Document.DeliveryNoteBackendNumber}.{Document.Year}");
                        }
                        else if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.Payment || RegisterStateViewModel.RegisterState == RegisterInvoiceState.PayAndPost)
                        {
                            return Loc.GetDeliveryNotesDeliveryNoteTitle($"{Document.DeliveryNoteBackendNumber}.{Document.Year}");
                        }
                        else
                        {
                            return Loc.GetDeliveryNotesDeliveryNoteTitle(!string.IsNullOrEmpty(Document.DraftName) ? Document.DraftName : DeliveryNoteNumber);
                        }
                    }
                }
                else
                {
                    // With no note at all, the generated number takes the query path, because
                    // Document is null there.
                    return Loc.GetDeliveryNotesDeliveryNoteTitle(DeliveryNoteNumber);
                }
            }
        }

        /// <summary>
        ///  Gets or sets Loc.
        /// </summary>
        private ClientLocalizer Loc { get; set; }

        public override RegisterDeliveryNote Document { get; set; }

        public RegisterDeliveryNoteItem DeliveryNoteItem { get; set; }

        public IMediator Mediator { get; set; }

        /// <summary>
        /// Gets or sets the cashier name.
        /// </summary>
        public string CashierName { get; set; } = string.Empty;

        /// <summary>
        /// Each read recomputes the number, so it can send a query every time the title is
        /// rendered.
        /// </summary>
        public string DeliveryNoteNumber => GenerateDeliveryNoteNumber();

        #region Constructor

        public RegisterHeaderDeliveryNoteViewModel(ClientLocalizer loc, RegisterDeliveryNote deliveryNote, RegisterDeliveryNoteItem deliveryNoteItem, IPosAppContext posAppContext, IMediator mediator)
        {
            Loc = loc;
            Document = deliveryNote;
            DeliveryNoteItem = deliveryNoteItem;
            PosAppContext = posAppContext;
            Mediator = mediator;
        }
        #endregion

        #endregion

        public string GenerateDeliveryNoteNumber()
        {
            // A positive note number is used as it is. For example, premise P, device D and number
            // 7 give "P-D-7". A missing device leaves those parts empty.
            if (Document?.DeliveryNoteNumber > 0)
            {
                return $"{PosAppContext?.CurrentPosDevice?.BusinessPremiseID}-{PosAppContext?.CurrentPosDevice?.ElectronicDeviceID}-{Document.DeliveryNoteNumber}";
            }

            var command = new GetDeliveryNoteNextDraftNumberQuery();
            // The query is awaited by blocking the calling thread until the mediator returns.
            var result = Mediator.Send(command).GetAwaiter().GetResult();
            if (result != null && result.Succeeded)
            {
                // A returned draft number below 1 is raised to 1, so a result of 0 shows as
                // "P-D-1".
                return $"{PosAppContext?.CurrentPosDevice?.BusinessPremiseID}-{PosAppContext?.CurrentPosDevice?.ElectronicDeviceID}-{Math.Max(result.Data, 1)}";
            }
            else
            {
                // This branch is reached only when the note number is null or not positive. So
                // with a failed or null query result, the clamp always shows 1.
                return $"{PosAppContext?.CurrentPosDevice?.BusinessPremiseID}-{PosAppContext?.CurrentPosDevice?.ElectronicDeviceID}-{Math.Max(Document?.DeliveryNoteNumber ?? 0, 1)}";
            }
        }

        /// <inheritdoc />
        public override Task RefreshDocumentNumber()
        {
            /* ignored */
            return Task.CompletedTask;
        }
    }
}
