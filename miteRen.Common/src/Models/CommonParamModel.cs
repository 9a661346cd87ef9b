/*
 * Holds application-wide settings as a flat set of get/set auto-properties. The comments in the
 * code group them into sections: invoices, delivery notes, registers, serial numbers, remote
 * access, legal persons, discounts, gift and loyalty cards. There is no logic, so callers read and
 * assign values directly, and the property initializers are the only defaults. Two members carry
 * the DeviceParam attribute. Two others hold nested models, LoyalityPointsVATItemModel and
 * RegisterSettingsModel.
 */
using miteRen.Common.Attributes;
using miteRen.Common.Enumerations;

namespace miteRen.Common.Models
{
    public class CommonParamModel
    {

        public Country Country { get; set; }
        

        /// <summary>
        /// Both display texts start as empty strings rather than null.
        /// </summary>
        public string POSDisplayText1 { get; set; } = string.Empty;

        public string POSDisplayText2 { get; set; } = string.Empty;

        public bool CompoundEnabled { get; set; }

        /// <summary>
        /// Defaults to true while CompoundEnabled defaults to false; nothing here links the two
        /// flags.
        /// </summary>
        public bool AllowAllItemsAsCompound { get; set; } = true;

        /// <summary>
        /// Plain int with no named values or range check here; it defaults to 0, as do
        /// DiscountMode, LegalPersonDiscountPriorityMode and the other unset mode ints.
        /// </summary>
        public int CompoundItemMode { get; set; }
        
        /// <summary>
        /// Item price manipulation defaults to off, while service price manipulation defaults to
        /// on.
        /// </summary>
        public bool AllowItemPriceManipulation { get; set; }

        public bool AllowServicePriceManipulation { get; set; } = true;


        public bool PriceIsFourDecimals { get; set; }

        /// <summary>
        /// A count of decimal places defaulting to 2, so a quantity such as 1.25 fits the default;
        /// PriceIsFourDecimals above is only a flag.
        /// </summary>
        public int QuantityNumberOfDecimals { get; set; } = 2;

        /// <summary>
        /// Defaults to 1 decimal place, one fewer than the quantity and discount defaults.
        /// </summary>
        public int InvoicePrintPriceNumberOfDecimalsVAT { get; set; } = 1;


        public bool DiscountFromCodeTable { get; set; }

        public int DiscountMode { get; set; }

        public int NumberOfDiscountDecimals { get; set; } = 2;


        public bool AllowLegalPersonScan { get; set; }

        /// <summary>
        /// Defaults to 2, while LegalPersonDiscountPriorityMode defaults to 0; neither is
        /// range-checked here.
        /// </summary>
        public int LegalPersonDiscountMode { get; set; } = 2;

        public int LegalPersonDiscountPriorityMode { get; set; }

        

        public bool ShortcutsAlwaysVisible { get; set; }



        //INVOICES
        public bool CopyFromProformaInvoice { get; set; }

        public bool CopyFromConsigmentNote { get; set; }

        

        public bool PosTerminalEnabled { get; set; }

        public string WholesaleAdvanceItemCode { get; set; } = string.Empty;

        public bool BankartEnabled { get; set; }

        public bool SIXPaymentsEnabled { get; set; }

        public bool LannezoEnabled { get; set; }

        public bool MonriEnabled { get; set; }

        public string PosTerminalDefaultCard { get; set; } = "";

        public string LannezoDefaultCard { get; set; } = "";

        //DELIVERY NOTES
        public bool CopyFromCustomerOrder { get; set; }

        public bool CopyFromDeliveryNote { get; set; }

        public bool CopyFromWorkOrder { get; set; }

        public bool PreventEditingWorkOrders { get; set; }

        public int CloseCustomerOrderType { get; set; }

        /// <summary>
        /// Defaults to 1, whereas InventoryCheckOnItemAdded defaults to 0; both are unchecked ints.
        /// </summary>
        public int InventoryCheck { get; set; } = 1;

        public int InventoryCheckOnItemAdded { get; set; }

        //Registers

        public bool RegisterEnabled { get; set; }
        
        /// <summary>
        /// Defaults to true, unlike the other register flags around it.
        /// </summary>
        public bool AllowsCashierReport { get; set; } = true;
        
        public bool AllowItemPriceSelection { get; set; }


        public int WeightedEANCodesMode { get; set; }

        /// <summary>
        /// Allows non-fiscal transactions, which makes the price segment editable on any invoice.
        /// </summary>
        public bool AreNonFiscalTransactions { get; set; }


        //Serial numbers control
        public bool SerialNumbersModule { get; set; }

        public bool SerialNumberControl { get; set; }
        
        /// <summary>
        /// Defaults to 0, and this class enforces no bound on it.
        /// </summary>
        public int MaxSerialNumberLength { get; set; }


        //Remote Access
        public string RemoteAccessClient { get; set; } = string.Empty;

        public string RemoteAccessClientPackageName { get; set; } = string.Empty;

        //Legal Person Section
        public bool EnableVouchers { get; set; }

        /// <summary>
        /// The legal person length fields, from name to email, all default to 0; this class does
        /// not check any text against them.
        /// </summary>
        public int LegalPersonNameLength { get; set; }

        public int LegalPersonAddressLength { get; set; }

        public int LegalPersonStreetNumberLength { get; set; }

        public int LegalPersonPostCodeLength { get; set; }

        /// <summary>
        /// Defaults to true even though it sits among the length fields.
        /// </summary>
        public bool SearchPostalCodesByCountry { get; set; } = true;


        public int LegalPersonCityLength { get; set; }

        public int LegalPersonVATLength { get; set; }

        public int LegalPersonRegistrationNumberLength { get; set; }

        public int LegalPersonPhoneNumberLength { get; set; }

        public int LegalPersonGSMLength { get; set; }

        public int LegalPersonEmailLength { get; set; }

        public bool LegalPersonTypeEnable { get; set; }

        public string LegalPersonDefaultType { get; set; }

        //New discounts section
        public string Discount1Name { get; set; } = string.Empty;

        public string Discount2Name { get; set; } = string.Empty;

        public string Discount3Name { get; set; } = string.Empty;

        //Gift cards
        public bool GiftCardsEnabled { get; set; }

        //Loyaliti cards
        public bool LoyalityCardsEnabled { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until assigned, unlike RegisterSettings, which
        /// starts as a new empty instance.
        /// </summary>
        public LoyalityPointsVATItemModel LoyalityPointsVATItem { get; set; }

        //Registers
        public RegisterSettingsModel RegisterSettings { get; set; } = new RegisterSettingsModel();

        [DeviceParam]
        public int FURSNumberStart { get; set; }

        [DeviceParam]
        public int FURSNumberStartYear { get; set; }


        
        /// <summary>
        /// Defaults to "kg".
        /// </summary>
        public string WeightUnit { get; set; } = "kg";

        public bool AllowDeliveryNotes { get; set; } 
        
        public bool EnableDeliveryNoteAnalytics { get; set; } 
        
        public bool ExtendedDeliveryNoteItemData { get; set; }

        public int DeliveryNoteHeadMode { get; set; }

        public bool PaymentMethodTypeMandatory { get; set; }

        public bool AllowEnteringDeliveryNoteVATRates { get; set; } 
        
        public int DeliveryNoteDiscounts { get; set; } 

        /// <summary>
        /// Defaults to 30.
        /// </summary>
        public int DefaultPaymentInDays { get; set; } = 30;

        public string DefaultPaymentMethodTypeId { get; set; } = string.Empty;

        public bool DeliveryNoteCalculatePricesFromVATPrices { get; set; } 

        public bool DeliveryNoteAllowRetailAdvances { get; set; } = true;


        public bool UsesAccountingBookGroup { get; set; }

        public bool DeliveryNotesSupportRichText { get; set; }

        public bool EnableShop { get; set; }

        public int DeliveryNoteEditingLockResendInterval { get; set; }

        public bool ShowDeliveryNoteAdvances { get; set; } = true;

        public bool EnableBatch { get; set; }

        public bool EnableReturnFee { get; set; }

        public bool EnableConsignation { get; set; }

        public bool ColorInsufficientMargin { get; set; }

        /// <summary>
        /// Nullable, so null tells "no minimal margin set" apart from a margin of 0.
        /// </summary>
        public decimal? MinimalMargin { get; set; }
        #region InvoiceParamModel
        /// <summary>
        /// All three VAT rate allowances default to true.
        /// </summary>
        public bool AllowVATTaxExempt { get; set; } = true;

        public bool AllowVATReducedRate1 { get; set; } = true;

        public bool AllowVATReducedRate2 { get; set; } = true;

        public bool AllowInvoiceTypeSelection { get; set; }

        public bool ValidateInvoices { get; set; }

        public bool EnableInvoiceDocumentField { get; set; }

        /// <summary>
        /// Starts at InvoiceVoidPermission.Allowed rather than the enum's zero value.
        /// </summary>
        public InvoiceVoidPermission InvoiceVoidPermission { get; set; } = InvoiceVoidPermission.Allowed;

        public bool AskPaymentChangeReason { get; set; } = true;

        /// <summary>
        /// Set explicitly to false, which is also the default for a bool.
        /// </summary>
        public bool RequireSupervisor { get; set; } = false;

        public bool ShowCashierInDraftTitle { get; set; }

        /// <summary>
        /// The three default delivery note ids are nullable and start null, unlike
        /// DefaultPaymentMethodTypeId, which starts as an empty string.
        /// </summary>
        public string? DefaultDeliveryNotePriceSegmentId { get; set; } = null;


        public string? DefaultDeliveryNoteDiscountGroupId { get; set; } = null;

        public string? DefaultDeliveryNoteActionPriceSegmentId { get; set; } = null;

        public bool ShowDeliveryNotePrintCopies { get; set; } = true;
        #endregion

        public bool AllowItemsWithValue0 { get; set; } = true;

        public bool EnableComparisonCode { get; set; }

        public string Currency { get; set; } = string.Empty;

        public bool EnableIssueNotePrinting { get; set; }

        /// <summary>
        /// Defaults to 1, while DeliveryNoteDiscounts defaults to 0.
        /// </summary>
        public int DeliveryNoteDiscountsOnHead { get; set; } = 1;
    }
}
