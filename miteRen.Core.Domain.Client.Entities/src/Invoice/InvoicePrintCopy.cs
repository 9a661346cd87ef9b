/*
 * One recorded printout of an invoice, with a description, copy number and creation time, linked
 * to the invoice through InvoiceId.
 */
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;
using System;

namespace miteRen.Core.Domain.Client.Entities.Invoice
{
    public class InvoicePrintCopy : IEntityWithId<String>
    {
        public string Id { get; set; } = GuidHelper.GetUUID();
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// Nullable, so an unnumbered copy stays null rather than 0.
        /// </summary>
        public int? CopyNumber { get; set; } = null;
        public DateTime? CreatedDate { get; set; } = null;
        public String InvoiceId { get; set; } = string.Empty;
        public Invoice? Invoice { get; set; } = null;
    }
}
