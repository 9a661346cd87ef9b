namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// Numbered from 1; the default value 0 matches no member.
    /// </summary>
    public enum ItemCopyDocumentType
    {
        None = 0,
        ProformaInvoice = 1,
        CustomerOrder = 2,
        DeliveryNote = 3,
        WorkOrder = 4,
        ConsignmentNote = 5,
        // An item copied from a voided (storno) document.
        Stornirano = 6,
        // Lines of a source document already partly or fully transferred to an invoice.
        PartiallyTransferredToInvoice = 7,
        TransferredToInvoice = 8
    }
}
