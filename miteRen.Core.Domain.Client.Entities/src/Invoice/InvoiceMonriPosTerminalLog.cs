/*
 * Log row for one terminal transaction on an invoice. It keeps the requested and authorized
 * amounts, card data (name, PAN, expiry, issuer ids), approval and authorization codes, status,
 * acquirer details and optional cashback, tip, discount and balance values. It links to its
 * invoice through InvoiceId and Invoice.
 */
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;
using System;

namespace miteRen.Core.Domain.Client.Entities.Invoice
{
    public class InvoiceMonriPosTerminalLog : IEntityWithId<String>
    {
        /// <summary>
        /// A new UUID is generated for each instance.
        /// </summary>
        public string Id { get; set; } = GuidHelper.GetUUID();
        public string InvoiceId { get; set; } = string.Empty;
        public string? TerminalId { get; set; } = null;
        public int Type { get; set; } = 0;
        /// <summary>
        /// Amounts are ints here, unlike the decimal Amount of the other terminal logs; this type
        /// does no conversion to the invoice's decimal totals.
        /// </summary>
        public int RequestedAmount { get; set; } = 0;
        public int AuthorizedAmount { get; set; } = 0;
        public string? CurrencyLabel { get; set; } = null;
        /// <summary>
        /// Nullable like most text fields in this class; null means the value was not provided, as
        /// distinct from an empty string.
        /// </summary>
        public string? PAN { get; set; } = null;
        public string? CardExpirationDate { get; set; } = null;
        public int InvoiceNumber { get; set; } = 0;
        public int BatchNumber { get; set; } = 0;
        public string? ApprovalCode { get; set; } = null;
        public string? AuthorizationSequence { get; set; } = null;
        public string? Status { get; set; } = null;
        /// <summary>
        /// Non-nullable with no initializer, so it reads as DateTime.MinValue until set.
        /// </summary>
        public DateTime TransactionDate { get; set; }
        public string? CardName { get; set; } = null;
        public string? HostLogicalId { get; set; } = null;
        public string? MID { get; set; } = null;
        public bool ContactlessDevice { get; set; } = false;
        public string? AuthorizationMessage { get; set; } = null;
        public string? AcquirerResponseCode { get; set; } = null;
        public string? CardIssuerMerchantId { get; set; } = null;
        /// <summary>
        /// No initializer, so it is false by default, like ContactlessDevice.
        /// </summary>
        public bool PrintAuthorizationResultCode { get; set; }
        public string? AuthorizationResultCode { get; set; } = null;
        public string? AuthorizationResultCodeString { get; set; } = null;
        public int InstalmentCount { get; set; } = 0;
        public string? SelectedLanguage { get; set; } = null;
        /// <summary>
        /// The optional amounts from here down are nullable ints, so "not returned" (null) stays
        /// distinct from 0.
        /// </summary>
        public int? NfcAvailableOfflineSpendingAmount { get; set; } = null;
        public string? PinBlock { get; set; } = null;
        public string? AcquirerName { get; set; } = null;
        public int? GracePeriod { get; set; } = null;
        public string? ReferenceNumber { get; set; } = null;
        public string? AdditionalCardInfo { get; set; } = null;
        public int? CashbackAmount { get; set; } = null;
        public int? AccountBalance { get; set; } = null;
        public int? TipAmount { get; set; } = null;
        public int? DiscountAmount { get; set; } = null;
        public string? AcquirerDisplayName { get; set; } = null;
        public string? AcquirerTicketText { get; set; } = null;
        public Invoice? Invoice { get; set; } = null;
    }
}
