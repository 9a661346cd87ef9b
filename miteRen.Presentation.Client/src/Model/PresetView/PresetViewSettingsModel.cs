/*
 * Holds a preset's split percentages and its grid settings. Every grid settings model is created
 * fresh for each instance, so none is null after construction and two presets never share one. The
 * string constructor applies one width to the register, issued-invoice and payment-selection
 * splits only, and both delivery-note splits keep "50%". For example, "66%" leaves
 * RegisterDeliveryNoteLeftRightPercentage at "50%", while "50%" makes all five splits "50%".
 */
namespace miteRen.Presentation.Client.Model.PresetView
{
    [Serializable]
    public class PresetViewSettingsModel
    {
        public string RegisterLeftRightPercentage { get; set; } = "66%";
        public string RegisterDeliveryNoteLeftRightPercentage { get; set; } = "50%";
        public string IssuedInvoicesLeftRightPercentage { get; set; } = "66%";
        public string IssuedDeliveryNoteLeftRightPercentage { get; set; } = "50%";
        public string SelectingPaymentLeftRightPercentage { get; set; } = "66%";

        public ItemGridSettingsModel ItemGridSettings { get; set; } = new ItemGridSettingsModel();

        public InvoiceItemGridSettingsModel InvoiceItemGridSettings { get; set; } = new InvoiceItemGridSettingsModel() ;

        public DeliveryNoteItemGridSettingsModel DeliveryNoteItemGridSettings { get; set; } = new DeliveryNoteItemGridSettingsModel();

        public IssuedInvoicesGridSettingsModel IssuedInvoicesGridSettingsModel { get; set; } = new IssuedInvoicesGridSettingsModel();

        public IssuedInvoiceItemsGridSettingsModel IssuedInvoiceItemsGridSettingsModel { get; set; } = new IssuedInvoiceItemsGridSettingsModel();

        public IssuedDeliveryNotesGridSettingsModel IssuedDeliveryNotesGridSettingsModel { get; set; } = new IssuedDeliveryNotesGridSettingsModel();

        public IssuedDeliveryNotesItemsGridSettingsModel IssuedDeliveryNotesItemsGridSettingsModel { get; set; } = new IssuedDeliveryNotesItemsGridSettingsModel();

        public bool LastItemsStateItemGrid { get; set; } = false;

        /// <summary>
        /// Leaves every initializer value in place: three splits at "66%" and two at "50%".
        /// </summary>
        public PresetViewSettingsModel() { }
        public PresetViewSettingsModel(string DefaultWidth)
        {
            RegisterLeftRightPercentage = DefaultWidth;
            IssuedInvoicesLeftRightPercentage = DefaultWidth;
            SelectingPaymentLeftRightPercentage = DefaultWidth;
        }


    }
}
