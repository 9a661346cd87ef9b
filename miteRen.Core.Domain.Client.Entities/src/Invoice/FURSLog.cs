/*
 * Log row for one request made for an invoice. It copies the invoice's premise, device, numbers,
 * date, amount, ZOI and EOR, and stores the request JSON, a message id, any error code and text,
 * and the duration. It links back through InvoiceId and the Invoice navigation, and
 * Invoice.FURSLogs holds the matching collection.
 */
using miteRen.Common.Interfaces;
using System;

namespace miteRen.Core.Domain.Client.Entities.Invoice
{
    public class FURSLog : IEntityWithId<String>
    {
        /// <summary>
        /// Defaults to an empty string rather than a generated UUID, so whoever creates the row has
        /// to assign a unique value.
        /// </summary>
        public string Id { get; set; } = string.Empty;
        public string InvoiceId { get; set; } = string.Empty;
        public string CompanyId { get; set; } = string.Empty;
        public string ElectronicDeviceId { get; set; } = string.Empty;
        /// <summary>
        /// Spelled BuisnessPremiseId, unlike Invoice.BusinessPremiseId, so code copying between the
        /// two types must use each exact name.
        /// </summary>
        public string BuisnessPremiseId { get; set; } = string.Empty;
        public string VATNumber { get; set; } = string.Empty;
        public DateTime? When { get; set; }
        public bool Test { get; set; }
        public string InternalInvoiceNumber { get; set; } = string.Empty;
        public string InvoiceZOI { get; set; } = string.Empty;
        public string InvoiceEOR { get; set; } = string.Empty;
        /// <summary>
        /// The nullable year, number, date and amount stay null until copied from the invoice,
        /// which keeps "not set" apart from zero.
        /// </summary>
        public int? InvoiceYear { get; set; } = null;
        public int? InvoiceNumber { get; set; } = null;
        public DateTime? InvoiceDate { get; set; } = null;
        public decimal? InvoiceAmount { get; set; } = null;
        public string ErrorCode { get; set; } = string.Empty;
        public string ErrorMessage { get; set; } = string.Empty;
        public string RequestJson { get; set; } = string.Empty;
        public string MessageId { get; set; } = string.Empty;
        public string OperatorVATNumber { get; set; } = string.Empty;
        public decimal? DurationMsec { get; set; } = null;
        public Invoice? Invoice { get; set; } = null;

    }
}
