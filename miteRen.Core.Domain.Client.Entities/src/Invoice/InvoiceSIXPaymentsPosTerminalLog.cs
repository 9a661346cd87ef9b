/*
 * Log row for one payment-terminal exchange on an invoice. It keeps the request and response text,
 * customer and merchant slips, device, terminal and ECR ids, the authorization code, any error,
 * the amount and the internal number and year.
 */
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;
using System;

namespace miteRen.Core.Domain.Client.Entities.Invoice
{
    public class InvoiceSIXPaymentsPosTerminalLog : IEntityWithId<String>
    {
        /// <summary>
        /// A fresh UUID is assigned on construction.
        /// </summary>
        public string Id { get; set; } = GuidHelper.GetUUID();
        public string CardName { get; set; } = string.Empty;
        public string PaymentVoid { get; set; } = string.Empty;
        public string TransactionId { get; set; } = string.Empty;
        public string ReferenceId { get; set; } = string.Empty;
        public string PosRequest { get; set; } = string.Empty;
        public string PosResponse { get; set; } = string.Empty;
        public string Cashier { get; set; } = string.Empty;
        public string Slip { get; set; } = string.Empty;
        /// <summary>
        /// Stored apart from Slip so both printouts can be kept for the same transaction.
        /// </summary>
        public string MerchantSlip { get; set; } = string.Empty;
        public string DeviceId { get; set; } = string.Empty;
        public string TerminalId { get; set; } = string.Empty;
        public string EcrId { get; set; } = string.Empty;
        public String ErrorId { get; set; } = string.Empty;
        public string Error { get; set; } = string.Empty;
        public String InternalNumber { get; set; } = string.Empty;
        public decimal? Amount { get; set; } = null;
        public DateTime? DateTime { get; set; } = null;
        public int? InternalYear { get; set; } = null;
        public DateTime? When { get; set; } = null;
        /// <summary>
        /// Spelled AutorizationCode; code reading or mapping it must use this exact name.
        /// </summary>
        public string AutorizationCode { get; set; } = string.Empty;
        public String InvoiceId { get; set; } = string.Empty;
        public Invoice? Invoice { get; set; } = null;

    }
}
