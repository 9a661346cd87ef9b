/*
 * Holds one invoice's printable data for the report layer. Callers set the header fields and the
 * child lists (items, issuer, payments, POS terminal logs). Totals, flags, the QR link and the
 * corrected-invoice reference have no backing storage and are recomputed on every read from those
 * fields and from the inherited Discounts and Taxes lists, so they follow later edits
 * automatically. Many properties carry ReportItemFieldMetadata with a category id, a code id and
 * localizer keys. GetDefaultData builds one fully populated sample invoice whose payment, tax and
 * discount totals agree with each other.
 */
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Utils;
using miteRen.Device.Common.DataAnnotations;

namespace miteRen.Device.Common.Model.Reporting;

public class ReportInvoiceData : ReportBaseData<ReportInvoiceItem>
{
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "004", LabelLocalizerField = "ReportItemLabels.DiscountInAmount", DescriptionLocalizerField = "ReportItemDesctriptions.DiscountInAmount")]
    public decimal? DiscountInAmount { get; set; }

    /// <summary>
    /// Numeric serial labelled SerialNumber, kept apart from the string InternalInvoiceNumber under
    /// code 010.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "013", LabelLocalizerField = "ReportItemLabels.SerialNumber", DescriptionLocalizerField = "ReportItemDesctriptions.SerialNumber")]
    public int? InvoiceNumber { get; set; }

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "014", LabelLocalizerField = "ReportItemLabels.TotalAmount", DescriptionLocalizerField = "ReportItemDesctriptions.TotalAmount", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? TotalAmount { get; set; }

    /// <summary>
    /// Feeds TotalDiscount, the customerless branch of TotalValue and the QR amount. A null here
    /// makes the first two null and turns the QR amount into 000.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "015", LabelLocalizerField = "ReportItemLabels.TotalPayment", DescriptionLocalizerField = "ReportItemDesctriptions.TotalPayment", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? TotalPayment { get; set; }

    /// <summary>
    /// Yields TotalPayment minus TotalAmount, so a discount comes out negative: 306.48 paid against
    /// 352.88 gives -46.40. The result is null unless both totals are set, rather than counting a
    /// missing one as zero.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "027", LabelLocalizerField = "ReportItemLabels.TotalDiscount", DescriptionLocalizerField = "ReportItemDesctriptions.TotalDiscount", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? TotalDiscount => TotalAmount is not null && TotalPayment is not null ? -(TotalAmount.GetValueOrDefault() - TotalPayment.GetValueOrDefault()) : null;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "017", LabelLocalizerField = "ReportItemLabels.Year", DescriptionLocalizerField = "ReportItemDesctriptions.Year")]
    public int? Year { get; set; }

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "019", LabelLocalizerField = "ReportItemLabels.Copies", DescriptionLocalizerField = "ReportItemDesctriptions.Copies")]
    public int Copies { get; set; } = 0;

    /// <summary>
    /// Computed from the inherited Discounts list, so it becomes true as soon as an entry is added;
    /// HasTaxes below works the same way on Taxes.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "020", LabelLocalizerField = "ReportItemLabels.HasDiscounts", DescriptionLocalizerField = "ReportItemLabels.HasDiscounts")]
    public bool HasDiscounts => Discounts.Count > 0;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "021", LabelLocalizerField = "ReportItemLabels.HasTaxes", DescriptionLocalizerField = "ReportItemLabels.HasTaxes")]
    public bool HasTaxes => Taxes.Count > 0;

    /// <summary>
    /// Link text for the QR code, rebuilt on each read from EOR, IssueDateTime and TotalPayment. It
    /// is separate from the stored ZOIQR string under code 022.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "029", LabelLocalizerField = "ReportItemLabels.ZOIQR", DescriptionLocalizerField = "ReportItemDesctriptions.ZOIQR")]
    public string ZKIQR
    {
        get
        {
            // A null TotalPayment becomes 0 here, so the link always gets an amount.
            var tp = TotalPayment.GetValueOrDefault();
            // F2 with the invariant culture always writes two decimals with a dot, and Replace
            // strips that dot so the amount becomes whole cents. For example, 306.48 gives 30648,
            // 5 gives 500, 0 gives 000 and -12.5 gives -1250.
            var ia = tp.ToString("F2", System.Globalization.CultureInfo.InvariantCulture).Replace(".", "");
            // The date is written as year, month, day, an underscore, hour and minute. A null
            // IssueDateTime formats as DateTime's default value, and EOR is inserted as it stands.
            return $"https://porezna.gov.hr/rn/?jir={EOR}&datv={IssueDateTime.GetValueOrDefault():yyyyMMdd_HHmm}&izn={ia}";
        }
    }

    /// <summary>
    /// Sums VATAmount over the inherited Taxes. Enumerable.Sum skips null entries and returns 0 for
    /// an empty list, so this never yields null; the sample's single tax line gives 55.16.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "023", LabelLocalizerField = "ReportItemLabels.TotalVAT", DescriptionLocalizerField = "ReportItemDesctriptions.TotalVAT", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? TotalVAT => Taxes.Sum(s => s.VATAmount).GetValueOrDefault();

    /// <summary>
    /// Same pattern over each tax line's Base, so 251.32 in the sample.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "024", LabelLocalizerField = "ReportItemLabels.TotalWithoutVAT", DescriptionLocalizerField = "ReportItemDesctriptions.TotalVAT", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? TotalWithoutVAT => Taxes.Sum(s => s.Base).GetValueOrDefault();

    /// <summary>
    /// Without a CustomerId, this adds the discounts' AmountWithoutVAT to TotalPayment; otherwise
    /// it adds them to the VAT-free TotalWithoutVAT. The sample has a customer, giving 251.32 +
    /// 46.40 = 297.72; with an empty CustomerId it would give 306.48 + 46.40 = 352.88, which equals
    /// TotalAmount. In the first branch a null TotalPayment makes the result null.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "025", LabelLocalizerField = "ReportItemLabels.TotalValue", DescriptionLocalizerField = "ReportItemDesctriptions.TotalValue", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? TotalValue => string.IsNullOrEmpty(CustomerId) ? TotalPayment + Discounts.Sum(s => s.AmountWithoutVAT) : TotalWithoutVAT + Discounts.Sum(s => s.AmountWithoutVAT);

    public InvoiceVoidStatus VoidStatus { get; set; }

    public string RefInvoiceInternalNumber { get; set; }

    /// <summary>
    /// RefFURS joins only this premise id, RefInvoiceElectroniceDeviceId and RefInvoiceNumber as
    /// premise-device-number, for example 001-001-15. It returns an empty string if any of the
    /// three is null or empty, so RefInvoiceInternalNumber and RefInvoiceYear do not affect it.
    /// </summary>
    public string RefInvoiceBusinessPremiseId { get; set; }

    public string RefInvoiceElectroniceDeviceId { get; set; }

    public int? RefInvoiceYear { get; set; }

    /// <summary>
    /// Referenca na račun koji određujemo ispravljamo
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "026", LabelLocalizerField = "ReportItemLabels.RefFURS", DescriptionLocalizerField = "ReportItemDesctriptions.RefFURS")]
    public string RefFURS => string.IsNullOrEmpty(RefInvoiceNumber) || string.IsNullOrEmpty(RefInvoiceBusinessPremiseId) || string.IsNullOrEmpty(RefInvoiceElectroniceDeviceId) ? "" : $"{RefInvoiceBusinessPremiseId}-{RefInvoiceElectroniceDeviceId}-{RefInvoiceNumber}";

    /// <summary>
    /// True when any item is flagged as a commission item; false for an empty Items list.
    /// </summary>
    public bool HasCommissionItem => Items.Any(f => f.IsCommissionItem);

    #region Loyality

    /// <summary>
    /// Both loyalty flags are set by callers; nothing in this class derives them from the balances.
    /// </summary>
    public bool HasLoyalityCard { get; set; } = false;

    public bool HasLoyalityCalculationSucceeded { get; set; } = false;

    public decimal LoyalityStartingBalance { get; set; } = decimal.Zero;

    public decimal LoyalityNewBalance { get; set; } = decimal.Zero;

    /// <summary>
    /// Computed rather than stored: the sample's 500 start plus 1000 new gives 1500.
    /// </summary>
    public decimal LoyalityEndingBalance => LoyalityStartingBalance + LoyalityNewBalance;

    #endregion Loyality

    public override bool PrintTime => true;

    //invoice generic
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "030", LabelLocalizerField = "ReportItemLabels.IsFiscalInvoice", DescriptionLocalizerField = "ReportItemDesctriptions.IsFiscalInvoice")]
    public bool IsFiscalInvoice { get; set; }

    public string Id { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "001", LabelLocalizerField = "ReportItemLabels.BuisnessPremiseId",
        DescriptionLocalizerField = "ReportItemDesctriptions.BuisnessPremiseId")]
    public string BusinessPremiseId { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "002", LabelLocalizerField = "ReportItemLabels.CashierId",
        DescriptionLocalizerField = "ReportItemDesctriptions.CashierId")]
    public string CashierId { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "006",  LabelLocalizerField = "ReportItemLabels.ElectronicDeviceId",
        DescriptionLocalizerField = "ReportItemDesctriptions.ElectronicDeviceId")]
    public string ElectronicDeviceId { get; set; } = string.Empty;

    /// <summary>
    /// Goes verbatim into the jir parameter of the ZKIQR link.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "007", LabelLocalizerField = "ReportItemLabels.EOR",
        DescriptionLocalizerField = "ReportItemDesctriptions.EOR")]
    public string EOR { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "010", LabelLocalizerField = "ReportItemLabels.InvoiceNumber",
        DescriptionLocalizerField = "ReportItemDesctriptions.InvoiceNumber")]
    public string InternalInvoiceNumber { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "012", LabelLocalizerField = "ReportItemLabels.PaymentMethodId",
        DescriptionLocalizerField = "ReportItemDesctriptions.PaymentMethodId")]
    public string PaymentMethodId { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "016", LabelLocalizerField = "ReportItemLabels.VATConfirmationStatus",
        DescriptionLocalizerField = "ReportItemDesctriptions.VATConfirmationStatus")]
    public string VATConfirmationStatus { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "018", LabelLocalizerField = "ReportItemLabels.ZOI", DescriptionLocalizerField = "ReportItemDesctriptions.ZOI")]
    public string ZOI { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "000", CodeId = "022", LabelLocalizerField = "ReportItemLabels.ZOIQR", DescriptionLocalizerField = "ReportItemDesctriptions.ZOIQR")]
    public string ZOIQR { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "", DescriptionLocalizerField = "ReportItemLabels.Items",
        LabelLocalizerField = "ReportItemLabels.Items")]
    public override ReportDataList<ReportInvoiceItem> Items { get; set; } = new();

    [ReportItemFieldMetadata(CategoryId = "320", CodeId = "", LabelLocalizerField = "ReportItemLabels.Issuer.Issuer",
        DescriptionLocalizerField = "ReportItemDesctriptions.Issuer.Issuer")]
    public ReportDocumentIssuer Issuer { get; set; } = new ReportDocumentIssuer();

    [ReportItemFieldMetadata(CategoryId = "330", CodeId = "", LabelLocalizerField = "ReportItemLabels.Payments.Payments",
        DescriptionLocalizerField = "ReportItemDesctriptions.Payments.Payments")]
    public ReportDataList<ReportInvoicePayments> Payments { get; set; } = new ReportDataList<ReportInvoicePayments>();

    /// <summary>
    /// Holds DTOs from the common invoice namespace directly and carries no field metadata.
    /// </summary>
    public ReportDataList<InvoicePosTerminalLogDto> PosTerminalLogs { get; set; } = new ReportDataList<InvoicePosTerminalLogDto>();

    /// <summary>
    /// Starts as an empty string, while the other Ref* strings start as null; RefFURS treats both
    /// the same through IsNullOrEmpty.
    /// </summary>
    public string RefInvoiceNumber { get; set; } = string.Empty;

    public string PosTerminalSlip { get; set; } = string.Empty;

    /// <summary>
    /// Returns a new one-element list and does not modify the instance it is called on. Each call
    /// draws fresh UUIDs and reads the current clock, so its output differs from call to call.
    /// </summary>
    public IList<ReportInvoiceData> GetDefaultData()
    {
        // Only the first sample item uses these values, as SalePrice2 through SalePrice9, rising
        // by one from 4 to 11.
        int cp2 = 4;
        int cp3 = 5;
        int cp4 = 6;
        int cp5 = 7;
        int cp6 = 8;
        int cp7 = 9;
        int cp8 = 10;
        int cp9 = 11;
        var sampleInvoices = new List<ReportInvoiceData>();
        // The sample totals agree with each other. The payments (200 + 106.48) and the single tax
        // line (251.32 base + 55.16 VAT) both equal TotalPayment, 306.48. The discounts'
        // AmountWithoutVAT (2.40 + 44.0) equals TotalAmount minus TotalPayment, 46.40.
        var sampleInvoice = new ReportInvoiceData
        {
            BusinessPremiseId = "001",
            ElectronicDeviceId = "001",
            CashierId = GuidHelper.GetUUID(),
            CustomerId = GuidHelper.GetUUID(),
            InvoiceNumber = 1,
            ReportType = (int)miteRen.Common.Enumerations.Report.ReportType.Invoice,
            IssueDateTime = DateTime.Now,
            DiscountPercent = (decimal)5.0,
            InternalInvoiceNumber = "1",
            Year = DateTime.Now.Year,
            ZOI = "6001eb006fa134348f12891a340662a2",
            EOR = "dabb022f-d5dd-4362-b9cc-fa9fe45bca22",
            TotalAmount = (decimal)352.88,
            TotalPayment = (decimal)306.48,
            Copies = 1,
            HasLoyalityCard = true,
            LoyalityStartingBalance = 500,
            LoyalityNewBalance = 1000,
            HeaderDescription = "Tole je test opisa v glavi ki naj bo kar malenkost daljši, zato da vidimo kako deluje prelom",
            FooterDescription = "Tale pa je test opisa v nogi ki ni prav dolg",
            Customer = new ReportCustomer
            {
                Address = "Ulica Testiranja 1a",
                Id = CustomerId,
                Name = "Testni kupec",
                Post = "4290",
                City = "Tržič",
                VAT = "12345678"
            },
            Items = new ReportDataList<ReportInvoiceItem>()
            {
                new ReportInvoiceItem()
                {
                    // Each item's Value splits into ValueWithoutVAT plus VATAmount. Here 37.32 +
                    // 8.16 = 45.48, which is 12 × 3.79; the second item gives 214 + 47 = 261,
                    // which is 100 × 2.61.
                    Id = GuidHelper.GetUUID(),
                    ItemCode = "000001",
                    Name = "Testni artikle 1",
                    Name2 = "Dodatni naziv artikla 1",
                    BasePrice = (decimal)3.99,
                    Price = (decimal)3.79,
                    PriceWithoutVAT = (decimal)3.11,
                    BasePriceWithoutVAT = (decimal)3.27,
                    Quantity = (decimal)12.0,
                    BaseValue = (decimal)47.88,
                    Value = (decimal)45.48,
                    SalePrice1 = (decimal)3.79,
                    SalePrice2= cp2,
                    SalePrice3 = cp3,
                    SalePrice4 = cp4,
                    SalePrice5 = cp5,
                    SalePrice6 = cp6,
                    SalePrice7 = cp7,
                    SalePrice8 = cp8,
                    SalePrice9 = cp9,
                    VATAmount = (decimal)8.16,
                    VATBase = (decimal)37.32,
                    VATRate = 22,
                    VATRateId = "S",
                    MeasurementUnit = "KOS",
                    ValueWithoutVAT = (decimal)37.32,
                    Description = "Opis 1",
                    PrintOnIssueNote = true
                },
                new ReportInvoiceItem()
                {
                    Id = GuidHelper.GetUUID(),
                    ItemCode = "012345",
                    Name = "Testni artikel 2 z daljšim nazivom, da ga vidimo v večih vrsticah",
                    Name2 = "Dodatni naziv artikla 2 z daljšim besedilom za prikaz v več vrsticah",
                    DiscountPercent = (decimal)10.0,
                    BasePrice = (decimal)3.05,
                    Price = (decimal)2.61,
                    PriceWithoutVAT = (decimal)2.14,
                    BasePriceWithoutVAT = 2.5m,
                    Quantity = (decimal)100.00,
                    BaseValue = (decimal)305.0,
                    Value = (decimal)261.0,
                    VATAmount = (decimal)47.00,
                    VATBase = (decimal)214.00,
                    VATRate = 22,
                    VATRateId = "S",
                    MeasurementUnit = "KOS",
                    ValueWithoutVAT = (decimal)214.0,
                    Description = "Opis 2"
                },
                new ReportInvoiceItem()
                {
                    Id = GuidHelper.GetUUID(),
                    ItemCode = "000002",
                    Name = "Testni artikle 3",
                    Name2 = "Dodatni naziv artikla 3",
                    BasePrice = (decimal)3.99,
                    Price = (decimal)3.79,
                    PriceWithoutVAT = (decimal)3.11,
                    BasePriceWithoutVAT = (decimal)3.27,
                    Quantity = (decimal)1.00,
                    BaseValue = (decimal)47.88,
                    Value = (decimal)45.48,
                    VATAmount = (decimal)8.16,
                    VATBase = (decimal)37.32,
                    VATRate = 22,
                    VATRateId = "S",
                    MeasurementUnit = "KOS",
                    ValueWithoutVAT = (decimal)37.32,
                    SerialNumber = "000-12345-54321",
                    PrintOnIssueNote = true
                }
            },
            Discounts = new ReportDataList<ReportDocumentDiscount>()
            {
                new ReportDocumentDiscount(2)
                {
                    // The two discounts' Amount values, 17.64 + 28.76, also sum to 46.40.
                    Percent = (decimal)5.0,
                    AmountWithoutVAT = (decimal)2.40,
                    Amount = (decimal)17.64
                },
                new ReportDocumentDiscount(2)
                {
                    Percent = (decimal)14.4,
                    AmountWithoutVAT = (decimal)44.0,
                    Amount = (decimal)28.76
                }
            },
            Taxes = new ReportDataList<ReportDocumentTax>()
            {
                new ReportDocumentTax()
                {
                    // TotalVAT and TotalWithoutVAT read 55.16 and 251.32 from this single line,
                    // and its Amount matches TotalPayment.
                    Rate = "22.0%",
                    Amount = (decimal)306.48,
                    VATAmount = (decimal)55.16,
                    Base = (decimal)251.32
                }
            },
            Issuer = new ReportDocumentIssuer
            {
                Id = CashierId,
                Name = "Janez Novak"
            },
            Payments = new ReportDataList<ReportInvoicePayments>()
            {
                new ReportInvoicePayments
                {
                    Amount = (decimal)200.0,
                    PaymentMethod = "Gotovina"
                },
                new ReportInvoicePayments
                {
                    Amount = (decimal)106.48,
                    PaymentMethod = "MasterCard"
                }
            }
        };
        sampleInvoices.Add(sampleInvoice);
        return sampleInvoices;
    }
}
