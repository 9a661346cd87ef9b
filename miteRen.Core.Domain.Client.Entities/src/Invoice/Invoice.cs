/*
 * Aggregate root of a sales document. It holds the numbering fields (premise, device, year,
 * number), the customer snapshot copied onto the invoice, discounts and totals, ZOI/EOR and
 * confirmation state, sales-book and referenced-invoice data, register sync fields and loyalty
 * balances. It owns child collections for items, payments, payment changes, print copies, the
 * terminal logs and the FURSLog entries, and each child points back through an InvoiceId string
 * and an Invoice navigation. The only behaviour here is ToString, which builds the printable
 * invoice number.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace miteRen.Core.Domain.Client.Entities.Invoice
{
    public class Invoice : IEntityWithId<String>
    {
        public string Id { get; set; } = string.Empty;
        public string BusinessPremiseId { get; set; } = string.Empty;
        public string ElectronicDeviceId { get; set; } = string.Empty;
        public string InternalInvoiceNumber { get; set; } = string.Empty;
        public int? InvoiceNumber { get; set; } = null;
        public int? Year { get; set; } = null;
        public string DraftName { get; set; } = string.Empty;
        public string Document { get; set; } = string.Empty;
        public DateTime? IssueDateTime { get; set; } = null;
        public string CustomerId { get; set; } = string.Empty;
        public string CustomerName { get; set; } = string.Empty;
        public string CustomerAddress { get; set; } = string.Empty;
        public string CustomerStreetNumber { get; set; } = string.Empty;
        public string CustomerPost { get; set; } = string.Empty;
        public string CustomerCity { get; set; } = string.Empty;
        public string CustomerCountry { get; set; } = string.Empty;
        public string CustomerRegistrationNumber { get; set; } = string.Empty;
        public string CustomerVAT { get; set; } = string.Empty;
        public string CustomerIdentificationNumber { get; set; } = string.Empty;
        public string CustomerIBANNumber { get; set; } = string.Empty;
        public string CustomerPhoneNumber { get; set; } = string.Empty;
        public string CustomerGSM { get; set; } = string.Empty;
        public string CustomerEMail { get; set; } = string.Empty;
        /// <summary>
        /// Plain int defaulting to 0, unlike the string customer fields, so 0 is the "not set"
        /// value.
        /// </summary>
        public int CustomerTempId { get; set; } = 0;
        public VATLiability CustomerVATLiability { get; set; }
        public string? CustomerTypeId { get; set; } = null;
        public bool SaveToCodeTable { get; set; } = false;
        /// <summary>
        /// The only header discount that starts at 0; CustomerDiscount and DiscountPercent start as
        /// null.
        /// </summary>
        public decimal? DiscountInAmount { get; set; } = 0;
        public decimal? CustomerDiscount { get; set; }
        public decimal? DiscountPercent { get; set; }
        public string CashierId { get; set; } = string.Empty;
        public string WarehouseId { get; set; } = string.Empty;
        public string PriceSegmentId { get; set; } = string.Empty;
        public decimal? TotalAmount { get; set; }
        public decimal? TotalDiscount { get; set; }
        public decimal? TotalPaymentWithoutVAT { get; set; }
        public decimal? TotalPayment { get; set; }
        public string HeaderDescription { get; set; } = string.Empty;
        public string FooterDescription { get; set; } = string.Empty;
        public string ZOI { get; set; } = string.Empty;
        public string EOR { get; set; } = string.Empty;
        public string PosTerminalSlip { get; set; } = string.Empty;
        /// <summary>
        /// Nullable int that starts at 0, not null, so a fresh invoice reads as 0 unless cleared
        /// explicitly.
        /// </summary>
        public int? CloseCustomerOrder { get; set; } = 0;
        public int FiscalizationSequence { get; set; } = 0;
        public FiscalizationState VATConfirmationStatus { get; set; }

        /// <summary>
        /// These three sales-book strings have no initializer and start as null, unlike most other
        /// string fields, which start empty.
        /// </summary>
        public string SalesBookInvoiceNumber { get; set; }
        public string SalesBookSetNumber { get; set; }
        public string SalesBookSerialNumber { get; set; }
        public DateTime? SalesBookInvoiceDate { get; set; } = null;

        public InvoiceVoidStatus VoidStatus { get; set; }
        /// <summary>
        /// Fields from here to RefSalesBookInvoiceDate describe another invoice this one refers to.
        /// Only RefInvoiceNumber starts as an empty string; the other Ref strings start as null.
        /// </summary>
        public RefInvoiceStorage? RefInvoiceStorage { get; set; } = null;
        public string RefInvoiceNumber { get; set; } = string.Empty;
        public string RefInvoiceInternalNumber { get; set; }
        public string RefInvoiceBusinessPremiseId { get; set; }
        public string RefInvoiceElectroniceDeviceId { get; set; }
        public int? RefInvoiceYear { get; set; }
        public string RefInvoiceBookNumber { get; set; }
        public DateTime? RefInvoiceIssueDateTime { get; set; }
        public string RefSalesBookInvoiceNumber { get; set; }
        public string RefSalesBookSetNumber { get; set; }
        public string RefSalesBookSerialNumber { get; set; }
        public DateTime? RefSalesBookInvoiceDate { get; set; } = null;

        public Boolean IsFiscalInvoice { get; set; } = false;
        public DateTime? RegisterSynced { get; set; }
        public string RegisterId { get; set; } = string.Empty;
        public string RegisterCode { get; set; } = string.Empty;
        public string RegisterNumber { get; set; } = string.Empty;
        public string RegisterTempNumber { get; set; } = string.Empty;
        public int? RegisterYear { get; set; }
        public decimal? RegisterValue { get; set; }
        /// <summary>
        /// Flag kept next to the Register fields; it starts false, and RegisterSynced holds a
        /// timestamp only once set.
        /// </summary>
        public bool RegisterSyncRequired { get; set; } = false;
        public bool HasLoyalityCard { get; set; } = false;
        public decimal LoyalityStartingBalance { get; set; }
        public decimal LoyalityNewBalance { get; set; }
        public decimal UsedCredit { get; set; }
        public bool LoyalityPointsUnsynchronized { get; set; }
        public DocumentStatus? DocumentStatus { get; set; }
        public SynchronizationStatus? SynchronizationStatus { get; set; }
        /// <summary>
        /// Every child collection is created at construction, so a new invoice never has a null
        /// list; loading code may replace these instances.
        /// </summary>
        public List<InvoiceItem> InvoiceItems { get; set; } = new List<InvoiceItem>();
        public List<InvoicePayment> InvoicePayments { get; set; } = new List<InvoicePayment>();
        public List<InvoiceChanges> InvoicePaymentChanges { get; set; } = new List<InvoiceChanges>();
        public List<InvoicePrintCopy> InvoicePrintCopies { get; set; } = new List<InvoicePrintCopy>();
        /// <summary>
        /// Holds the InvoicePosTerminalLog type, even though its name differs from that class name.
        /// </summary>
        public List<InvoicePosTerminalLog> InvoiceBankartPosTerminalLogs { get; set; } = new List<InvoicePosTerminalLog>();
        public List<InvoiceSIXPaymentsPosTerminalLog> InvoiceSIXPaymentsPosTerminalLogs { get; set; } = new List<InvoiceSIXPaymentsPosTerminalLog>();
        public List<InvoiceLannezoPosTerminalLog> InvoiceLannezoPosTerminalLogs { get; set; } = new List<InvoiceLannezoPosTerminalLog>();
        public List<InvoiceMonriPosTerminalLog> InvoiceMonriPosTerminalLogs { get; set; } = new List<InvoiceMonriPosTerminalLog>();
        public List<FURSLog> FURSLogs { get; set; } = new List<FURSLog>();

        /// <summary>
        /// Returns the number as premise-device-number. For example, premise "P1", device "B2" and
        /// InvoiceNumber 15 give "P1-B2-15". If the number is null, or either id is null or empty,
        /// it returns an empty string. Year is not part of the text, so the same number in two
        /// years prints the same.
        /// </summary>
        public override string ToString()
        {
            if(!InvoiceNumber.HasValue || String.IsNullOrEmpty(BusinessPremiseId) || String.IsNullOrEmpty(ElectronicDeviceId))
                return String.Empty;
            return $"{BusinessPremiseId}-{ElectronicDeviceId}-{InvoiceNumber}";
        }

    }
}
