/*
 * One payment against an invoice, with method, amount and terminal or card references, linked to
 * the invoice through InvoiceId and Invoice.
 */
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;
using System;

namespace miteRen.Core.Domain.Client.Entities.Invoice
{
    public class InvoicePayment : IEntityWithId<String>
    {
        /// <summary>
        /// Generated per instance with GuidHelper.GetUUID.
        /// </summary>
        public string Id { get; set; } = GuidHelper.GetUUID();
        public string InvoiceId { get; set; } = string.Empty;
        public string PaymentMethod { get; set; } = string.Empty;
        public decimal? Amount { get; set; } = null;
        public string TerminalId { get; set; } = string.Empty;
        public string EcrId { get; set; } = string.Empty;
        public string TransactionId { get; set; } = string.Empty;
        public string RefferenceId { get; set; } = string.Empty;
        public string CardNumber { get; set; } = string.Empty;
        /// <summary>
        /// Nullable int with no meaning assigned in this type; null until set.
        /// </summary>
        public int? AutoPayments { get; set; } = null;
        public Invoice? Invoice { get; set; } = null;
    }
}
