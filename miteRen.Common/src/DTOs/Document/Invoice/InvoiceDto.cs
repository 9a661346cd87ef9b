/*
 * Carries one invoice between layers, extending the shared document head with its numbers, lines,
 * payments, card-terminal and fiscal logs, voiding references and register sync fields. Most
 * totals and flags are not stored: they are recomputed from Items on every read, so adding or
 * removing a line at once changes TotalAmount, TotalPayment, TotalDiscount, HasAdvances,
 * ConnectedDocuments and IsEmpty. The number-formatting methods take a Country that decides the
 * order of number, premise and device parts. Fiscal status is derived from a stored flag combined
 * with the customer's VAT.
 */
namespace miteRen.Common.DTOs.Document.Invoice;

using Extensions;
using Enumerations;
using System.Collections.Generic;
using System;
using System.Linq;
using Utils;

public class InvoiceDto : DocumentHeadDto
{
    /// <summary>
    /// Null until IsFiscalInvoice is assigned; the getter treats null the same as false.
    /// </summary>
    private bool? _fiscalInvoiceSelected;

    public int? Year { get; set; }
    public int? InvoiceNumber { get; set; }
    public string InternalInvoiceNumber { get; set; } = string.Empty;
    public int FiscalizationSequence { get; set; }
    public string ZOI { get; set; } = string.Empty;
    public string EOR { get; set; } = string.Empty;
    public string Document { get; set; } = string.Empty;
    public string HeaderDescription { get; set; } = string.Empty;
    public string FooterDescription { get; set; } = string.Empty;
    public FiscalizationState VATConfirmationStatus { get; set; }
    public string PriceSegmentId { get; set; } = string.Empty;
    public bool HasLoyalityCard { get; set; }
    public bool HasLoyalityCalculationSucceeded { get; set; }
    public decimal LoyalityStartingBalance { get; set; }
    public decimal LoyalityNewBalance { get; set; }
    /// <summary>
    /// Computed on each read and never stored, so a starting balance of 100 plus a new balance of
    /// 25 reads 125.
    /// </summary>
    public decimal LoyalityEndingBalance { get => LoyalityStartingBalance + LoyalityNewBalance; }
    public decimal UsedCredit { get; set; }
    public bool LoyalityPointsUnsynchronized { get; set; }
    public List<InvoiceItemDto> Items { get; set; } = new List<InvoiceItemDto>();
    public List<InvoicePaymentDto> Payments { get; set; } = new List<InvoicePaymentDto>();
    public List<InvoiceChangesDto> PaymentsChanges { get; set; } = new List<InvoiceChangesDto>();
    public string PosTerminalSlip { get; set; } = string.Empty;
    public string PosTerminalMerchantSlip { get; set; } = string.Empty;
    public List<InvoicePosTerminalLogDto> PosTerminalLogs { get; set; } = new List<InvoicePosTerminalLogDto>();
    public List<InvoiceSIXPaymentsPosTerminalLogDto> SIXPaymentsPosTerminalLogs { get; set; } = new List<InvoiceSIXPaymentsPosTerminalLogDto>();
    public List<InvoiceLannezoPosTerminalLogDto> LannezoPosTerminalLogs { get; set; } = new List<InvoiceLannezoPosTerminalLogDto>();
    public List<InvoiceMonriPosTerminalLogDto> MonriPosTerminalLogs { get; set; } = new List<InvoiceMonriPosTerminalLogDto>();
    public List<FURSLogDto> FURSLogs { get; set; } = new List<FURSLogDto>();
    public bool IsFiscalInvoice
    {
        /// True if invoice is fiscal invoice because legal is selected. Return property _invoiceData.Invoice.CustomerVAT != null not _invoiceData.Invoice.DiffrentVATInvoice otherwise other legal will fiscalize selected invoice
        get => !string.IsNullOrEmpty(CustomerVAT) && _fiscalInvoiceSelected == true;
        // The setter only stores the flag, so what reads back can differ from what was set:
        // setting true on an invoice whose CustomerVAT is empty still reads false.
        set => _fiscalInvoiceSelected = value;
    }
    /// <summary>
    /// Uses the same Type "V" test as InvoiceItemDto.IsAdvance, so it is true exactly when some
    /// line reports IsAdvance.
    /// </summary>
    public bool HasAdvances { get => Items.Any(f => f.Type == "V"); }
    public List<InvoiceTaxDto> Taxes { get; set; } = new List<InvoiceTaxDto>();
    public string SalesBookInvoiceNumber { get; set; }
    public string SalesBookSetNumber { get; set; }
    public string SalesBookSerialNumber { get; set; }
    public DateTime? SalesBookInvoiceDate { get; set; }

    /// <summary>
    /// Recomputed from BaseValue on each read; TotalDiscount below subtracts the line Values from
    /// this.
    /// </summary>
    public decimal? TotalAmount { get => Items.Sum(s => s.BaseValue); } //Total unrounded sum
    /// <summary>
    /// Example: lines with BaseValue 10 and 20 and Value 9 and 18 give TotalAmount 30, TotalPayment
    /// 27 and TotalDiscount 3.
    /// </summary>
    public decimal? TotalDiscount { get => TotalAmount - TotalPayment; }
    public decimal? DiscountPercent { get; set; }
    public decimal? DiscountInAmount { get; set; }
    /// <summary>
    /// Alias of ValueFromItems, so a line with no Value counts as zero here.
    /// </summary>
    public decimal? TotalPayment { get => ValueFromItems; }
    public decimal? TotalPaymentWithoutVAT { get => Items.Sum(s => s.ValueWithoutVAT); } // not lis good becauses of rounding but legal needs rounded lines for this reason max error is 0.01 for every line invoice
    public int CloseCustomerOrder { get; set; } = 0; //0=No, 1=Yes, 2=Default from user
    /// <summary>
    /// True when at least one item has a non-null connected document type other than None.
    /// </summary>
    public bool HasConnectedDocuments { get => Items.Any(f => f.ConnectedDocumentType.GetValueOrDefault() != ItemCopyDocumentType.None && f.ConnectedDocumentType != null); }
    public bool HasDeliveryNotes { get => Items.Any(f => f.ConnectedDocumentType.GetValueOrDefault() == ItemCopyDocumentType.DeliveryNote); }
    public bool HasWorkOrders { get => Items.Any(f => f.ConnectedDocumentType.GetValueOrDefault() == ItemCopyDocumentType.WorkOrder); }
    public bool HasConsignmentNotes { get => Items.Any(f => f.ConnectedDocumentType.GetValueOrDefault() == ItemCopyDocumentType.ConsignmentNote); }
    public bool HasComissionItems { get => Items.Any(f => f.IsCommissionItem); }
    public List<ConnectedDocumentDto> ConnectedDocuments
    {
        // Builds a new list on every read, so editing the returned list does not change the
        // invoice. There is one entry per distinct type, number and year among items whose type is
        // not null; items typed None still produce an entry. A missing year becomes its type's
        // default value.
        get => [.. Items.Where(f => f.ConnectedDocumentType != null).GroupBy(f => new { f.ConnectedDocumentType, f.ConnectedDocumentNumber, f.ConnectedDocumentYear }).Select(s => new ConnectedDocumentDto() { DocumentType = s.Key.ConnectedDocumentType, Number = s.Key.ConnectedDocumentNumber, Year = s.Key.ConnectedDocumentYear.GetValueOrDefault() })];
    }
    public bool HasIssueNoteItems { get => Items.Any(f => f.PrintOnIssueNote); }
    public VoidConnectionType? VoidConnectionType { get; set; }
    public InvoiceVoidStatus VoidStatus { get; set; }
    public RefInvoiceStorage? RefInvoiceStorage { get; set; }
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
    public DateTime? RefSalesBookInvoiceDate { get; set; }
    public DateTime? RegisterSynced { get; set; }
    public string RegisterId { get; set; } = string.Empty;
    public string RegisterCode { get; set; } = string.Empty;
    public int? RegisterYear { get; set; }
    public string RegisterTempNumber { get; set; } = string.Empty;
    public string RegisterNumber { get; set; } = string.Empty;
    public decimal? RegisterValue { get; set; }
    public bool RegisterSyncRequired { get; set; }
    /// <summary>
    /// Needs both conditions: an invoice with a customer but no lines is not empty.
    /// </summary>
    public bool IsEmpty { get => Items.Count == 0 && string.IsNullOrEmpty(CustomerId); }


    /// <summary>
    /// Returns empty when the number, premise or device is missing. For number 15, premise "P1" and
    /// device "D2", Croatia gives "15-P1-D2" and any other country gives "P1-D2-15".
    /// </summary>
    public string GetFURSNumber(Country country)
    {
        if (InvoiceNumber == null || string.IsNullOrEmpty(BusinessPremiseId) || string.IsNullOrEmpty(ElectronicDeviceId))
            return string.Empty;
        if (country == Country.Croatia)
            return $"{InvoiceNumber}-{BusinessPremiseId}-{ElectronicDeviceId}";
        else
            return $"{BusinessPremiseId}-{ElectronicDeviceId}-{InvoiceNumber}";
    }

    public string InternalNumber
    {
        get
        {
            // Both parts are required, and the internal number comes first: "42" with a Year of Y
            // reads "42.Y".
            if (string.IsNullOrEmpty(InternalInvoiceNumber) || Year == null)
                return "";
            return $"{InternalInvoiceNumber}.{Year}";
        }
    }

    /// <summary>
    /// Orders the Ref fields the same way GetFURSNumber orders this invoice's own fields for the
    /// given country.
    /// </summary>
    public string GetReferenceNumber(Country country)
    {
        if (InvoiceNumber == null || string.IsNullOrEmpty(BusinessPremiseId) || string.IsNullOrEmpty(ElectronicDeviceId))
            return string.Empty;
        if (country == Country.Croatia)
            return $"{RefInvoiceNumber}-{RefInvoiceBusinessPremiseId}-{RefInvoiceElectroniceDeviceId}";
        else
            return $"{RefInvoiceBusinessPremiseId}-{RefInvoiceElectroniceDeviceId}-{RefInvoiceNumber}";
    }

    /// <summary>
    /// A null Items list or a null line Value counts as zero, so this never returns null.
    /// </summary>
    public decimal ValueFromItems { get => Items?.Sum(s => s.Value ?? 0) ?? 0; }
    /// <summary>
    /// Sums line quantities, not the number of lines; a null quantity counts as zero.
    /// </summary>
    public decimal TotalItems { get => Items?.Sum(s => s.Quantity ?? 0) ?? 0; }
    public SynchronizationStatus? SynchronizationStatus { get; set; }
    public InvoiceSource InvoiceSource { get; set; }
    /// <summary>
    /// Lists distinct method names in payment order, joined by ", ". A payment without
    /// PaymentMethodObj adds an empty name, which Distinct keeps only once.
    /// </summary>
    public string PaymentMethods => string.Join(", ", Payments.Select(s => s.PaymentMethodObj != null ? s.PaymentMethodObj.Name : string.Empty).Distinct());


    #region ToString

    public override string ToString()
    {
        // Null parts print as nothing, so an invoice with neither a number nor a year gives "-".
        return $"{InvoiceNumber}-{Year}";
    }

    public string ToString(Country country)
    {
        // When GetFURSNumber returns empty, the result begins with "-" followed by the year.
        return $"{GetFURSNumber(country)}-{Year}";
    }

    /// <summary>
    /// Specific ToLegalPersonDro for invoice
    /// </summary>
    /// <returns></returns>
    public override LegalPersonInfoDto? ToLegalPersonDto()
    {
        // A null base result is returned unchanged; otherwise only the loyalty-card flag is
        // overwritten.
        var dto = base.ToLegalPersonDto();
        if (dto != null)
        {
            dto.LoyalityCardValid = HasLoyalityCard;
        }
        return dto;
    }
    #endregion
}
