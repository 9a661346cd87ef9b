/*
 * Mirrors the preset settings, with the same five split percentages and the same grid property
 * names, but stores a Telerik GridState for each grid instead of a column settings model. The
 * width constructor sets the same three splits as the settings model and leaves both delivery-note
 * splits at "50%". The grid state properties have no initializer, so they stay null until
 * assigned, and readers must expect that.
 */
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Model.PresetView
{
    [Serializable]
    public class PresetViewStateModel
    {
        public string RegisterLeftRightPercentage { get; set; } = "66%";
        public string RegisterDeliveryNoteLeftRightPercentage { get; set; } = "50%";
        public string IssuedInvoicesLeftRightPercentage { get; set; } = "66%";
        public string IssuedDeliveryNoteLeftRightPercentage { get; set; } = "50%";
        public string SelectingPaymentLeftRightPercentage { get; set; } = "66%";

        public bool LastItemsStateItemGrid { get; set; } = false;
        public GridState<RegisterDataGridItem> ItemGridSettings { get; set; }

        public GridState<RegisterInvoiceItem> InvoiceItemGridSettings { get; set; }

        public GridState<RegisterDeliveryNoteItem> DeliveryNoteItemGridSettings { get; set; }

        public GridState<InvoiceDto> IssuedInvoicesGridSettingsModel { get; set; }

        /// <summary>
        /// Issued-invoice items use RegisterInvoiceItem as their row type, just as
        /// InvoiceItemGridSettings does. Issued delivery-note items likewise use
        /// RegisterDeliveryNoteItem.
        /// </summary>
        public GridState<RegisterInvoiceItem> IssuedInvoiceItemsGridSettingsModel { get; set; }

        public GridState<DeliveryNoteDto> IssuedDeliveryNotesGridSettingsModel { get; set; }

        public GridState<RegisterDeliveryNoteItem> IssuedDeliveryNotesItemsGridSettingsModel { get; set; }

        public PresetViewStateModel() { }

        public PresetViewStateModel(string DefaultWidth)
        {
            RegisterLeftRightPercentage = DefaultWidth;
            IssuedInvoicesLeftRightPercentage = DefaultWidth;
            SelectingPaymentLeftRightPercentage = DefaultWidth;
        }

    }
}
