/*
 * One recorded change to an invoice payment: the method, amount, reason, tag, card number and
 * confirmation flag, ordered by Sequence and linked to its invoice through InvoiceId.
 */
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;
using System;

namespace miteRen.Core.Domain.Client.Entities.Invoice
{
    public class InvoiceChanges : IEntityWithId<String>
    {
        /// <summary>
        /// Each new instance gets its own id from GuidHelper.GetUUID, so rows built in code do not
        /// need an id assigned.
        /// </summary>
        public string Id { get; set; } = GuidHelper.GetUUID();
        public string PaymentId { get; set; } = string.Empty;
        public string PaymentMethod { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public decimal? Amount { get; set; } = null;
        public int Sequence { get; set; } = 0;
        public string Reason { get; set; } = string.Empty;
        public string Tag { get; set; } = string.Empty;
        public string CardNumber { get; set; } = string.Empty;
        /// <summary>
        /// Set to the local clock time (DateTime.Now) when the object is constructed, not when it
        /// is saved.
        /// </summary>
        public DateTime ChangeTime { get; set; } = DateTime.Now;
        public bool Confirmed { get; set; } = false;
        public String InvoiceId { get; set; } = string.Empty;
        public Invoice? Invoice { get; set; } = null;

    }
}
