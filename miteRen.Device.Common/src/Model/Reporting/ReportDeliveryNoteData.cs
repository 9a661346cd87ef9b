/*
 * Holds the data a delivery note report is filled from: document fields, line items, document
 * discounts, tax rows and the issuer, each field tagged with ReportItemFieldMetadata. Stored
 * amounts are set by the caller. Totals such as TotalDiscount, TotalVAT, TotalWithoutVAT and
 * TotalValue are recomputed on every read from those amounts and from the Discounts and Taxes
 * lists, so they follow whatever the lists hold at that moment. Item prices and values switch
 * between gross and net figures on IsCustomerVATLiable. GetDefaultData builds one filled-in sample
 * document.
 */
using miteRen.Device.Common.DataAnnotations;
using miteRen.Common.Utils;
using miteRen.Common.Extensions;

namespace miteRen.Device.Common.Model.Reporting
{
    /// <summary>
    /// Adds delivery note fields to the base report data; CustomerId, Discounts, Taxes,
    /// ReverseTaxes, ReportType and the other members used here but not declared in this class come
    /// from the base class.
    /// </summary>
    public class ReportDeliveryNoteData : ReportBaseData<ReportDeliveryNoteItem>
    {
        /// <summary>
        /// Carries no metadata attribute, unlike the fields below it.
        /// </summary>
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// The attributes on these properties only describe them, and no code in this class reads
        /// them; CodeId is a plain string such as "002", so it keeps its leading zeros.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_INFORMATION_CATEGORY_ID,
            CodeId = "002",
            LabelLocalizerField = "ReportItemLabels.CashierId",
            DescriptionLocalizerField = "ReportItemDesctriptions.CashierId")]
        public string CashierId { get; set; } = string.Empty;

        /// <summary>
        /// Stored as set; none of the computed totals in this class read it.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_INFORMATION_CATEGORY_ID,
            CodeId = "004",
            LabelLocalizerField = "ReportItemLabels.DiscountInAmount",
            DescriptionLocalizerField = "ReportItemDesctriptions.DiscountInAmount")]
        public decimal? DiscountInAmount { get; set; }

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_INFORMATION_CATEGORY_ID,
            CodeId = "013",
            LabelLocalizerField = "ReportItemLabels.SerialNumber",
            DescriptionLocalizerField = "ReportItemDesctriptions.SerialNumber")]
        public int? DeliveryNoteNumber { get; set; }

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_INFORMATION_CATEGORY_ID,
            CodeId = "010",
            LabelLocalizerField = "ReportItemLabels.InvoiceNumber",
            DescriptionLocalizerField = "ReportItemDesctriptions.InvoiceNumber")]
        public string InternalDeliveryNoteNumber { get; set; } = string.Empty;

        /// <summary>
        /// A null TotalAmount or TotalPayment makes TotalDiscount null, because arithmetic on
        /// nullable decimals yields null when either operand is null.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_INFORMATION_CATEGORY_ID,
            CodeId = "014",
            LabelLocalizerField = "ReportItemLabels.TotalAmount",
            DescriptionLocalizerField = "ReportItemDesctriptions.TotalAmount",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? TotalAmount { get; set; }

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_INFORMATION_CATEGORY_ID,
            CodeId = "015",
            LabelLocalizerField = "ReportItemLabels.TotalPayment",
            DescriptionLocalizerField = "ReportItemDesctriptions.TotalPayment",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? TotalPayment { get; set; }

        /// <summary>
        /// Equals TotalPayment minus TotalAmount, so it is negative when the payment is below the
        /// amount; with the sample, -(352.88 - 306.48) = -46.40.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_INFORMATION_CATEGORY_ID,
            CodeId = "027",
            LabelLocalizerField = "ReportItemLabels.TotalDiscount",
            DescriptionLocalizerField = "ReportItemDesctriptions.TotalDiscount",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? TotalDiscount => -(TotalAmount - TotalPayment);

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_INFORMATION_CATEGORY_ID,
            CodeId = "017",
            LabelLocalizerField = "ReportItemLabels.Year",
            DescriptionLocalizerField = "ReportItemDesctriptions.Year")]
        public int? Year { get; set; }

        /// <summary>
        /// A non-nullable int, so it reads 0 when never set; the sample sets 1.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = "000",
            CodeId = "019",
            LabelLocalizerField = "ReportItemLabels.Copies",
            DescriptionLocalizerField = "ReportItemDesctriptions.Copies")]
        public int Copies { get; set; }

        /// <summary>
        /// Reads the Count of Discounts on every access, so an empty list gives false and the value
        /// changes as soon as entries are added; HasTaxes and HasReverseTaxes follow the same rule
        /// for their own lists.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = "000",
            CodeId = "020",
            LabelLocalizerField = "ReportItemLabels.HasDiscounts",
            DescriptionLocalizerField = "ReportItemLabels.HasDiscounts")]
        public bool HasDiscounts => Discounts.Count > 0;

        [ReportItemFieldMetadata(CategoryId = "000",
            CodeId = "021",
            LabelLocalizerField = "ReportItemLabels.HasTaxes",
            DescriptionLocalizerField = "ReportItemLabels.HasTaxes")]
        public bool HasTaxes => Taxes.Count > 0;

        [ReportItemFieldMetadata(CategoryId = "000",
            CodeId = "028",
            LabelLocalizerField = "ReportItemLabels.HasReverseTaxes",
            DescriptionLocalizerField = "ReportItemLabels.HasReverseTaxes")]
        public bool HasReverseTaxes => ReverseTaxes.Count > 0;

        /// <summary>
        /// Enumerable.Sum over nullable decimals skips null VATAmount entries and returns 0 for an
        /// empty list, so this is never null; the sample's single tax row gives 55.16.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_INFORMATION_CATEGORY_ID,
            CodeId = "023",
            LabelLocalizerField = "ReportItemLabels.TotalVAT",
            DescriptionLocalizerField = "ReportItemDesctriptions.TotalVAT",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? TotalVAT => Taxes.Sum(s => s.VATAmount).GetValueOrDefault();

        /// <summary>
        /// Same rule as TotalVAT but over each tax Base, giving 251.32 for the sample; TotalValue's
        /// net path builds on this sum.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_INFORMATION_CATEGORY_ID,
            CodeId = "024",
            LabelLocalizerField = "ReportItemLabels.TotalWithoutVAT",
            DescriptionLocalizerField = "ReportItemDesctriptions.TotalVAT",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? TotalWithoutVAT => Taxes.Sum(s => s.Base).GetValueOrDefault();

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_INFORMATION_CATEGORY_ID,
            CodeId = "025",
            LabelLocalizerField = "ReportItemLabels.TotalValue",
            DescriptionLocalizerField = "ReportItemDesctriptions.TotalValue",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? TotalValue
        {
            get
            {
                // An empty or null CustomerId takes the gross path: TotalPayment plus the discount
                // net amounts. Any customer id switches to the net path, the sum of the tax bases
                // plus the same discounts. Both paths add discounts as they are stored, so a
                // positive AmountWithoutVAT raises the result.
                if (!string.IsNullOrEmpty(CustomerId))
                {
                    // TotalWithoutVAT never returns null here, because its sum is coalesced to
                    // zero. With the sample, 251.32 + (2.4 + 44.0) = 297.72.
                    return TotalWithoutVAT + Discounts.Sum(s => s.AmountWithoutVAT);
                }

                // TotalPayment can be null, which makes the whole value null. With the sample,
                // 306.48 + 46.4 = 352.88.
                return TotalPayment + Discounts.Sum(s => s.AmountWithoutVAT);
            }
        }

        /// <summary>
        /// Overrides the base setting with a constant, so no data set on an instance can turn it
        /// on.
        /// </summary>
        public override bool PrintTime => false;

        /// <summary>
        /// Starts as an empty issuer rather than null, so Issuer.Name and Issuer.Id read as empty
        /// strings until set.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ISSUER_INFORMATION_CATEGORY_ID,
            CodeId = "",
            LabelLocalizerField = "ReportItemLabels.Issuer.Issuer",
            DescriptionLocalizerField = "ReportItemDesctriptions.Issuer.Issuer")]
        public ReportDocumentIssuer Issuer { get; set; } = new();

        /// <summary>
        /// Redeclares the base Items with this attribute and an empty list, so a new instance has
        /// zero items rather than null.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ITEMS_CATEGORY_ID,
            CodeId = "",
            DescriptionLocalizerField = "ReportItemLabels.Items",
            LabelLocalizerField = "ReportItemLabels.Items")]
        public override ReportDataList<ReportDeliveryNoteItem> Items { get; set; }
            = new ReportDataList<ReportDeliveryNoteItem>();

        /// <summary>
        /// Builds one fixed document to preview layouts in the designer. The figures are
        /// illustrative and do not all reconcile with each other.
        /// </summary>
        public IList<ReportDeliveryNoteData> GetDefaultData()
        {
            // Returned as a list, though only one document is added below.
            var result = new List<ReportDeliveryNoteData>();

            // Each call builds a new document and leaves the instance it is called on unchanged;
            // IssueDateTime and Year come from the clock, so the output differs between runs.
            var r1 = new ReportDeliveryNoteData
            {
                CashierId = GuidHelper.GetUUID(),
                CustomerId = GuidHelper.GetUUID(),
                DeliveryNoteNumber = 1,
                ReportType = (int)miteRen.Common.Enumerations.Report.ReportType.DeliveryNote,
                IssueDateTime = DateTime.Now,
                DiscountPercent = 5.0M,
                InternalDeliveryNoteNumber = "1",
                Year = DateTime.Now.Year,
                TotalAmount = 352.88M,
                TotalPayment = 306.48M,
                Copies = 1,
                HeaderDescription =
                    "Tole je test opisa v glavi ki naj bo kar malenkost daljši, zato da vidimo kako deluje prelom",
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
                Items =
                [
                    new ReportDeliveryNoteItem
                    {
                        // Item 1 sets no DiscountPercent, so its PriceAndDiscount reads "3.99 -
                        // 0%", with the current culture's decimal separator.
                        Id = GuidHelper.GetUUID(),
                        ItemCode = "000001",
                        Name = "Testni artikle 1",
                        Name2 = "Dodatni naziv artikla 1",

                        BasePrice = 3.99M,
                        Price = 3.79M,
                        PriceWithoutVAT = 3.11M,
                        BasePriceWithoutVAT = 3.27M,

                        Quantity = 12.0M,
                        BaseValue = 47.88M,
                        Value = 45.48M,

                        VATAmount = 8.16M,
                        VATBase = 37.32M,
                        VATRate = 22.0M,
                        VATRateId = "S",

                        MeasurementUnit = "KOS",
                        ValueWithoutVAT = 37.32M,
                    },
                    new ReportDeliveryNoteItem
                    {
                        Id = GuidHelper.GetUUID(),
                        ItemCode = "012345",
                        Name = "Testni artikel 2 z daljšim nazivom, da ga vidimo v večih vrsticah",
                        Name2 = "Dodatni naziv artikla 2 z daljšim besedilom za prikaz v več vrsticah",
                        DiscountPercent = 10M,
                        BasePrice = 3.05M,
                        Price = 2.61M,
                        PriceWithoutVAT = 2.14M,
                        BasePriceWithoutVAT = 2.5M,

                        Quantity = 100.0M,
                        BaseValue = 305.0M,
                        Value = 261.0M,

                        VATAmount = 47.00M,
                        VATBase = 214.00M,
                        VATRate = 22.0M,
                        VATRateId = "S",


                        MeasurementUnit = "KOS",
                        ValueWithoutVAT = 214.0M

                    },
                    new ReportDeliveryNoteItem
                    {
                        Id = GuidHelper.GetUUID(),
                        ItemCode = "000002",
                        Name = "Testni artikle 3",
                        Name2 = "Dodatni naziv artikla 3",
                        BasePrice = 3.99M,
                        Price = 3.79M,
                        PriceWithoutVAT = 3.11M,
                        BasePriceWithoutVAT = 3.27M,

                        Quantity = 1.0M,
                        BaseValue = 47.88M,
                        Value = 45.48M,

                        VATAmount = 8.16M,
                        VATBase = 37.32M,
                        VATRate = 22.0M,
                        VATRateId = "S",


                        MeasurementUnit = "KOS",
                        ValueWithoutVAT = 37.32M,

                        SerialNumber = "000-12345-54321"
                    }
                ],
                Discounts =
                [
                    new ReportDocumentDiscount(2)
                    {
                        // The constructor argument fixes the decimals shown in
                        // DiscountPercentWithDecimals, so 5.0 prints as "5.00".
                        Percent = 5.0M,
                        AmountWithoutVAT = 2.4M,
                        Amount = 17.64M
                    },
                    new ReportDocumentDiscount(2)
                    {
                        Percent = 14.4M,
                        AmountWithoutVAT = 44.0M,
                        Amount = 28.76M
                    },
                ],
                Taxes =
                [
                    new ReportDocumentTax
                    {
                        // Rate is display text, not a number, so it is never parsed for
                        // calculations.
                        Rate = "22.0%",
                        Amount = 306.48M,
                        VATAmount = 55.16M,
                        Base = 251.32M
                    }
                ],
                Issuer = new ReportDocumentIssuer
                {
                    Id = CashierId,
                    Name = "Testna Blagajničarka"
                }
            };
        
            result.Add(r1);

            return result;
        }
    }

    /// <summary>
    /// A report line item; BasePrice, BasePriceWithoutVAT, BaseValue, VATRate, IsCustomerVATLiable
    /// and the other members used but not declared here come from ReportBaseItem.
    /// </summary>
    public class ReportDeliveryNoteItem : ReportBaseItem
    {
        /// <summary>
        /// Stored as set; none of the computed members of the item read it.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ITEMS_CATEGORY_ID,
            CodeId = "101",
            LabelLocalizerField = "ReportItemLabels.DiscountInAmount",
            DescriptionLocalizerField = "ReportItemDesctriptions.DiscountInAmount",
            CaptionLocalizerField = "Pop. v znes.",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? DiscountInAmount { get; set; }

        /// <summary>
        /// With sample item 1 and a VAT liable customer, the two net choices differ: the derived
        /// price is 3.2704918... while the stored BasePriceWithoutVAT is 3.27, and both print as
        /// 3.27 under N,NN0.00.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ITEMS_CATEGORY_ID,
            CodeId = "119",
            LabelLocalizerField = "ReportItemLabels.DynamicPrice",
            DescriptionLocalizerField = "ReportItemDesctriptions.DynamicPrice",
            CaptionLocalizerField = "Cena",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? DynamicPrice
        {
            get
            {
                // When the customer is not VAT liable, the gross base price is shown. When the
                // customer is liable, the net price is either derived from the gross price or
                // taken from the stored net base price.
                if (!IsCustomerVATLiable)
                {
                    return BasePrice;
                }

                // The 4-decimal rounding applies only to the divisor, not to the quotient. For
                // 22%, 1 + 22/100 = 1.22, so 3.99 / 1.22 ≈ 3.2705. A null BasePrice or VATRate
                // yields null.
                return VATLiable4Decimals
                    ? BasePrice / (1 + VATRate / 100).RoundTo(4, MidpointRounding.AwayFromZero)
                    : BasePriceWithoutVAT;
            }
        }

        /// <summary>
        /// Picks the net value for a VAT liable customer and the gross value otherwise, like
        /// DynamicPrice but with no 4-decimal option; for sample item 1 the gross choice is 47.88.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ITEMS_CATEGORY_ID,
            CodeId = "120",
            LabelLocalizerField = "ReportItemLabels.DynamicValue",
            DescriptionLocalizerField = "ReportItemDesctriptions.DynamicValue",
            CaptionLocalizerField = "Vrednost",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? DynamicValue => IsCustomerVATLiable ? BaseValueWithoutVAT : BaseValue;

        /// <summary>
        /// Interpolation formats both numbers with the current culture and the decimal's stored
        /// scale, so 3.05 and 10 give "3.05 - 10%"; a null price or percent prints as 0.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ITEMS_CATEGORY_ID,
            CodeId = "122",
            LabelLocalizerField = "ReportItemLabels.PriceAndDiscount",
            DescriptionLocalizerField = "ReportItemDesctriptions.PriceAndDiscount",
            CaptionLocalizerField = "ReportItemLabels.Captions.PriceAndDiscount")]
        public string PriceAndDiscount => $"{BasePrice.GetValueOrDefault()} - {DiscountPercent.GetValueOrDefault()}%";

        /// <summary>
        /// Overrides the base property only to attach metadata; LabelFromParameters is set on this
        /// and on both further discount percents.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ITEMS_CATEGORY_ID,
            CodeId = "102",
            LabelLocalizerField = "ReportItemLabels.Discount1Name",
            DescriptionLocalizerField = "ReportItemLabels.Discount1Name",
            CaptionLocalizerField = "Popust",
            DefaultDisplayFormat = "N,NN0.00",
            LabelFromParameters = true)]
        public override decimal? DiscountPercent { get; set; }

        /// <summary>
        /// DiscountPercent2 and DiscountPercent3 are not read by PriceAndDiscount, which shows only
        /// the first percent.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ITEMS_CATEGORY_ID,
            CodeId = "125",
            LabelLocalizerField = "ReportItemLabels.Discount2Name",
            DescriptionLocalizerField = "ReportItemLabels.Discount2Name",
            CaptionLocalizerField = "Popust",
            DefaultDisplayFormat = "N,NN0.00",
            LabelFromParameters = true)]
        public decimal? DiscountPercent2 { get; set; }

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ITEMS_CATEGORY_ID,
            CodeId = "126",
            LabelLocalizerField = "ReportItemLabels.Discount3Name",
            DescriptionLocalizerField = "ReportItemLabels.Discount3Name",
            CaptionLocalizerField = "Popust",
            DefaultDisplayFormat = "N,NN0.00",
            LabelFromParameters = true)]
        public decimal? DiscountPercent3 { get; set; }

        /// <summary>
        /// In DynamicPrice, chooses for a VAT liable customer between the price derived from
        /// BasePrice and VATRate (true) and the stored BasePriceWithoutVAT (false); it has no
        /// effect when the customer is not liable.
        /// </summary>
        public bool VATLiable4Decimals { get; set; }

        public bool IsCommissionItem { get; set; }

        /// <summary>
        /// A null rate yields just "%".
        /// </summary>
        public string OriginalVATRateString => OriginalVATRate.ToString() + "%";
        /// <summary>
        /// A decimal keeps its scale when printed, so OriginalVATRateString turns 22.0 into "22.0%"
        /// and 22 into "22%", with the culture's decimal separator.
        /// </summary>
        public decimal? OriginalVATRate { get; set; }
        public decimal? OriginalVATAmount { get; set; }

        /// <summary>
        /// Unlike ItemCode, carries no metadata; the sample fills it from GuidHelper.GetUUID().
        /// </summary>
        public string Id { get; set; } = string.Empty;

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ITEMS_CATEGORY_ID,
            CodeId = "103",
            LabelLocalizerField = "ReportItemLabels.Id",
            DescriptionLocalizerField = "ReportItemDesctriptions.Id",
            CaptionLocalizerField = "Šifra")]
        public string ItemCode { get; set; } = string.Empty;

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ITEMS_CATEGORY_ID,
            CodeId = "104",
            LabelLocalizerField = "ReportItemLabels.MeasurementUnit",
            DescriptionLocalizerField = "ReportItemDesctriptions.MeasurementUnit",
            CaptionLocalizerField = "Enota")]
        public string MeasurementUnit { get; set; } = string.Empty;

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ITEMS_CATEGORY_ID,
            CodeId = "123",
            LabelLocalizerField = "ReportItemLabels.ItemSerialNumber",
            DescriptionLocalizerField = "ReportItemDesctriptions.ItemSerialNumber",
            CaptionLocalizerField = "ReportItemLabels.Captions.ItemSerialNumber")]
        public string SerialNumber { get; set; } = string.Empty;

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ITEMS_CATEGORY_ID,
            CodeId = "124",
            LabelLocalizerField = "ReportItemLabels.EAN",
            DescriptionLocalizerField = "ReportItemDesctriptions.EAN",
            CaptionLocalizerField = "ReportItemLabels.Captions.EAN")]
        public string EAN { get; set; } = string.Empty;

        /// <summary>
        /// The lookup is done on this item's runtime type. A name that is not found makes the
        /// getter return the item itself and makes the setter do nothing. A property that is found
        /// but has no getter or setter throws on GetValue or SetValue.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                // GetProperty(string) matches names case-sensitively, so "itemcode" does not find
                // ItemCode and the getter returns the item itself; passing "Item" finds this
                // indexer, and GetValue with no index arguments then throws.
                var property = GetType().GetProperty(propertyName);
                return property == null ? this : property.GetValue(this, null);
            }
            // The value is passed on unconverted, so a value of the wrong type throws
            // ArgumentException, e.g. an int assigned to ItemCode.
            set => GetType().GetProperty(propertyName)?.SetValue(this, value, null);
        }


        /// <summary>
        /// Not read by any member of this class; the current rate id is kept separately in
        /// VATRateId.
        /// </summary>
        public string OriginalVATRateId { get; set; } = string.Empty;

        /// <summary>
        /// Typed as ReportInvoiceItem rather than ReportDeliveryNoteItem; it starts empty, and the
        /// indexer can reach it by the name "SubItems".
        /// </summary>
        public List<ReportInvoiceItem> SubItems { get; set; } = new List<ReportInvoiceItem>();
        public miteRen.Common.Enumerations.TransactionType TransactionType { get; set; }
    }

    /// <summary>
    /// The percent precision is fixed at construction and cannot be changed later.
    /// </summary>
    public class ReportDocumentDiscount
    {
        /// <summary>
        /// This is the precision for the "n" format specifier, e.g. n2, and must be non-negative
        /// for the format string to be valid.
        /// </summary>
        private int Decimals { get; set; }

        /// <summary>
        /// There is no parameterless constructor, so every creation must pass the precision, as the
        /// sample does with 2.
        /// </summary>
        public ReportDocumentDiscount(int decimals)
        {
            this.Decimals = decimals;
        }

        /// <summary>
        /// Nullable; DiscountPercentWithDecimals treats null as 0, which prints as "0.00" with two
        /// decimals.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_DISCOUNTS_CATEGORY_ID,
            CodeId = "301",
            LabelLocalizerField = "ReportItemLabels.Discounts.Percent",
            DescriptionLocalizerField = "ReportItemDesctriptions.Discounts.Percent",
            DefaultDisplayFormat = "N,NN0.00",
            DefaultDisplayAffix = "%")]
        public decimal? Percent { get; set; }

        /// <summary>
        /// Never negative and never null despite the nullable type, since Math.Abs returns a plain
        /// decimal that is then converted; e.g. -2.4 shows as 2.4.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_DISCOUNTS_CATEGORY_ID,
            CodeId = "302",
            LabelLocalizerField = "ReportItemLabels.Discounts.AmountWithoutVAT",
            DescriptionLocalizerField = "ReportItemDesctriptions.Discounts.AmountWithoutVAT",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? GetAmount => Math.Abs(AmountWithoutVAT);

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_DISCOUNTS_CATEGORY_ID,
            CodeId = "303",
            LabelLocalizerField = "ReportItemLabels.Discounts.Amount",
            DescriptionLocalizerField = "ReportItemDesctriptions.Discounts.Amount",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal Amount { get; set; }

        /// <summary>
        /// Only flips the sign; with the sample, 17.64 becomes -17.64 and 28.76 becomes -28.76.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_DISCOUNTS_CATEGORY_ID,
            CodeId = "304",
            LabelLocalizerField = "ReportItemLabels.Discounts.InvertedAmount",
            DescriptionLocalizerField = "ReportItemDesctriptions.Discounts.InvertedAmount",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal InvertedAmount => -Amount;

        /// <summary>
        /// Same sign flip for the net amount; the sample's 2.4 and 44.0 become -2.4 and -44.0.
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_DISCOUNTS_CATEGORY_ID,
            CodeId = "305",
            LabelLocalizerField = "ReportItemLabels.Discounts.InvertedAmountWithoutVAT",
            DescriptionLocalizerField =
                "ReportItemDesctriptions.Discounts.InvertedAmountWithoutVAT",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal InvertedAmountWithoutVAT => -AmountWithoutVAT;

        /// <summary>
        /// Has no metadata of its own; the report shows it through GetAmount and
        /// InvertedAmountWithoutVAT, while TotalValue on the document sums it as stored.
        /// </summary>
        public decimal AmountWithoutVAT { get; set; }

        /// <summary>
        /// The "n" format adds group separators and follows the current culture, so with Decimals
        /// 2, 1234.5 gives "1,234.50" under en-US and 14.4 gives "14.40".
        /// </summary>
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_DISCOUNTS_CATEGORY_ID,
            CodeId = "306",
            LabelLocalizerField = "ReportItemLabels.Discounts.PercentWithDecimals",
            DescriptionLocalizerField = "ReportItemDesctriptions.Discounts.PercentWithDecimals")]
        public string DiscountPercentWithDecimals => Percent.GetValueOrDefault().ToString($"n{Decimals}");
    }

    /// <summary>
    /// Both members default to empty strings; only Name carries metadata.
    /// </summary>
    public class ReportDocumentIssuer
    {
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.ISSUER_INFORMATION_CATEGORY_ID,
            CodeId = "321",
            LabelLocalizerField = "ReportItemLabels.Issuer.Name",
            DescriptionLocalizerField = "ReportItemDesctriptions.Issuer.Name")]
        public string Name { get; set; } = string.Empty;

        public string Id { get; set; } = string.Empty;
    }

    /// <summary>
    /// The document's TotalVAT sums VATAmount and TotalWithoutVAT sums Base over these rows; Amount
    /// and Rate are not read by any total in this file.
    /// </summary>
    public class ReportDocumentTax
    {
        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_TAXES_CATEGORY_ID,
            CodeId = "311",
            LabelLocalizerField = "ReportItemLabels.Taxes.Rate",
            DescriptionLocalizerField = "ReportItemDesctriptions.Taxes.Rate")]
        public string Rate { get; set; } = string.Empty;

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_TAXES_CATEGORY_ID,
            CodeId = "312",
            LabelLocalizerField = "ReportItemLabels.Taxes.Amount",
            DescriptionLocalizerField = "ReportItemDesctriptions.Taxes.Amount",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? Amount { get; set; }

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_TAXES_CATEGORY_ID,
            CodeId = "313",
            LabelLocalizerField = "ReportItemLabels.Taxes.Base",
            DescriptionLocalizerField = "ReportItemDesctriptions.Taxes.Base",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? Base { get; set; }

        [ReportItemFieldMetadata(CategoryId = ReportCategoryIdConstants.DOCUMENT_TAXES_CATEGORY_ID,
            CodeId = "314",
            LabelLocalizerField = "ReportItemLabels.Taxes.VATAmount",
            DescriptionLocalizerField = "ReportItemDesctriptions.Taxes.VATAmount",
            DefaultDisplayFormat = "N,NN0.00")]
        public decimal? VATAmount { get; set; }

        public bool IsArticle76a { get; set; }

        /// <summary>
        /// Not read by any member in this file; it defaults to an empty string.
        /// </summary>
        public string RateId { get; set; } = string.Empty;
    }
}
