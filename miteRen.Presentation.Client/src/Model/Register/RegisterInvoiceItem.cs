using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Presentation.Client.Model.Register
{
    /// <summary>
    /// Invoice item used for Register screen.
    /// </summary>
    public class RegisterInvoiceItem : InvoiceItemDto
    {
        /// <summary>
        /// Indicates that an insufficient margin alert has already been displayed for this item.
        /// </summary>
        public bool InsufficientMarginAlerted { get; set; }

        /// <summary>
        /// Indicates whether the item is currently in the process of being deleted within the register flow.
        /// </summary>
        public bool IsDeleting { get; set; } = false;

        /// <summary>
        /// Indicates whether a new register item is currently being inserted.
        /// </summary>
        public bool IsInserting { get; set; } = false;
    }
}
