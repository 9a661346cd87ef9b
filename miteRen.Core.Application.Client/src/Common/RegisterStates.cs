/*
 * Defines the register's state names and two plain data holders. RegisterState is a small set of
 * screen conditions. RegisterInvoiceState mixes members that have their own numbers with many
 * aliases that reuse an earlier member's number, so several names compare equal.
 * RegisterStateChanged pairs a previous and a current RegisterInvoiceState with two
 * RegisterPortraitState values and an optional parameter dictionary. SelectedInvoiceSearchParam
 * bundles the fields that pick out one invoice. None of these types holds logic; their meaning
 * comes from the code that reads them.
 */
using System.Collections.Generic;

namespace miteRen.Core.Application.Client.Common
{
    /// <summary>
    /// Explicit numeric values, so changing or reordering members alters any stored or compared
    /// integer values.
    /// </summary>
    public enum RegisterState
    {
        /// <summary>
        /// Zero is the default for any RegisterState field or variable that is never assigned, so
        /// an unset value reads as SetupWizard.
        /// </summary>
        SetupWizard = 0,
        PrinterFix = 1,
        DeviceContextRequired = 2,
        CashierContextRequired = 3,
        Ready = 4,
        /// <summary>
        /// Initializing is 5, not 0, so any code that orders states with &lt; or &gt; sees
        /// Initializing as coming after Ready.
        /// </summary>
        Initializing = 5
    }

    /// <summary>
    /// Workflow states for the register screen. The explicit numbers keep existing values stable
    /// when new states are added.
    /// </summary>
    public enum RegisterInvoiceState
    {
        /// <summary>
        /// As the zero member, IssuedInvoices is also what default(RegisterInvoiceState) gives;
        /// Default, New, InvoiceHistory, SalesInvoicesList and ReadyToEditInvoice are aliases of
        /// it.
        /// </summary>
        IssuedInvoices = 0,
        IssuedInvoicesCompound = 1,
        IssuedDeliveryNotes = 2,
        IssuedDeliveryNotesCompound = 3,
        ReadyToEdit = 4,
        ReadyToEditDeliveryNote = 5,
        ReadyToEditDeliveryNoteCompound = 6,
        ReadyToEditWithLastInvoiceInfo = 7,
        ReadyToEditWithLastDeliveryNoteInfo = 8,
        LogoutLastInvoiceInfo = 9,
        LogoutLastDeliveryNoteInfo = 10,
        ReadyToEditCompound = 11,
        SelectingPaymentOptions = 12,
        Synchronize = 13,
        RegisterFinish = 14,
        RegisterSettings = 15,
        TechnicalCorrection = 16,
        TechnicalCorrectionCompound = 17,
        TechnicalCorrectionPayments = 18,
        /// <summary>
        /// No name here is given 20 or 21, so a value such as (RegisterInvoiceState)20 makes
        /// Enum.IsDefined return false.
        /// </summary>
        Reports = 19,
        // States used by the register view models; a name set to a state above is another name
        // for that state
        ADDITEM = ReadyToEdit,
        /// <summary>
        /// Because aliases share a number, a switch cannot use both an alias and its target as case
        /// labels, since the compiler rejects duplicate case values. ToString on a shared value
        /// such as 4 is not guaranteed to return a particular name among ReadyToEdit, ADDITEM,
        /// Invoice and the others set to it.
        /// </summary>
        ADDITEM_DELIVERY = ReadyToEditDeliveryNote,
        ATTACHED_ORDER_ITEM = 22,
        ATTACHED_ORDER_ITEM_DELIVERY = 23,
        AddInvoiceCompoundItem = ReadyToEditCompound,
        AddInvoiceStart = ReadyToEdit,
        AddingItemsView = ReadyToEditCompound,
        Advance = 27,
        Canceled = 28,
        CashDeskClosing = 29,
        CashDeskTransaction = 30,
        CashingDoc = 31,
        CompoundEdit = ReadyToEditCompound,
        CompoundEditParentInvoice = 33,
        CompoundState = ReadyToEditDeliveryNoteCompound,
        CopyItemInProgress = 35,
        CorrectiveDeliveryNote = 36,
        CorrectiveInvoice = TechnicalCorrection,
        CouponIssue = 38,
        CreateDeliveryNote = 39,
        CreateDocument = 40,
        CreateQuote = 41,
        CreatingInvoiceFromAdvance = 42,
        CreatingNewCompoundItem = 43,
        DELETED = 44,
        DELETED_DELIVERY = 45,
        Default = IssuedInvoices,
        DeliveryNote = ReadyToEditDeliveryNote,
        DeliveryNoteCustomerEdit = 48,
        DeliveryNoteEdit = 49,
        DeliveryNoteFinished = ReadyToEditWithLastDeliveryNoteInfo,
        DeliveryNoteFromExisting = 51,
        DeliveryNoteItemsEdit = ReadyToEditDeliveryNote,
        DeliveryNoteNew = 53,
        DeliveryNotePortrait = 54,
        DeliveryNoteProducts = 55,
        DocumentFinish = ReadyToEditDeliveryNote,
        DocumentItemDiscount = 57,
        DocumentationPrinted = 58,
        Doers = 59,
        DraftDocument = 60,
        DraftDocuments = IssuedDeliveryNotes,
        DraftReadyToEditDeliveryNote = 62,
        EMPTY = ReadyToEdit,
        ENDRECEIPT_CASH = 64,
        ENDRECEIPT_NONCASH = 65,
        ENTER_CODE_DEBUG = 66,
        ENTER_PIN = 67,
        EditCompoundItem = 68,
        EditDeliveryNote = ReadyToEditDeliveryNote,
        EditEstimateAutoCommitLine = 70,
        EditEstimateCommitLine = 71,
        EditInvoice = ReadyToEdit,
        EditInvoiceDisplayTotal = ReadyToEditWithLastInvoiceInfo,
        EditInvoiceStart = TechnicalCorrection,
        EditItem = 75,
        EditPaidInvoice = 76,
        EditingDeliveryNote = 77,
        FinishDeliveryNote = ReadyToEditDeliveryNote,
        FinishRegister = RegisterFinish,
        Foreign = 80,
        FullReturnInvoice = 81,
        GiftCardIssue = 82,
        HtmlController = 83,
        INVOICE_COMPLETE = ReadyToEditWithLastInvoiceInfo,
        InReturnCollected = 85,
        Initial = 86,
        Initialized = 87,
        InitiatCompoundItem = 88,
        InterimCorrectiveInvoice = 89,
        InterimInvoice = 90,
        InterimInvoiceItemsEdit = 91,
        Invoice = ReadyToEdit,
        InvoiceCompleted = 93,
        InvoiceCustomerEdit = 94,
        InvoiceDone = 95,
        InvoiceEdit = 96,
        InvoiceFinished = ReadyToEditWithLastInvoiceInfo,
        InvoiceFromDeliveryNote = 98,
        InvoiceFromTable = 99,
        InvoiceHistory = IssuedInvoices,
        InvoiceInProgress = 101,
        InvoiceInitialized = ReadyToEdit,
        InvoiceItemsEdit = ReadyToEdit,
        InvoiceNew = 104,
        InvoicePortrait = 105,
        Issue = ReadyToEdit,
        Issued = 107,
        IssuedDeliveryNoteDetails = 109,
        IssuedInvoiceDetails = 110,
        LOGGING_OUT = LogoutLastInvoiceInfo,
        LastFiscalizedInvoiceHeader = ReadyToEditCompound,
        LoadingDocument = 113,
        LoadingInvoice = 114,
        /// <summary>
        /// These two names differ only in letter case, yet they are separate values, 115 and 116,
        /// so each must be matched exactly.
        /// </summary>
        LogIn = 115,
        Login = 116,
        Logout = 117,
        ManualPayment = 118,
        NEWRECEIPT = 119,
        New = IssuedInvoices,
        NoInvoiceItems = 121,
        NotLoggedIn = 122,
        PayAndPost = 123,
        Payment = 124,
        PaymentCustomized = SelectingPaymentOptions,
        PaymentOptions = SelectingPaymentOptions,
        Payments = 127,
        Portrait_Details_Delivery_Note = 128,
        PosClosing = 129,
        Preview = 130,
        PriceInquiry = 131,
        PrintFiscalRecepit = 132,
        PrintNonFiscalRecepit = 133,
        PrintingInvoice = 134,
        Products = 135,
        Readonly = ReadyToEdit,
        ReadonlyPassthrough = SelectingPaymentOptions,
        ReadyForNewCompoundItem = 138,
        ReadyToCreateDeliveryNote = ReadyToEditDeliveryNote,
        ReadyToCreateDeliveryNoteCompound = ReadyToEditDeliveryNoteCompound,
        ReadyToCreateNew = 141,
        ReadyToEditDelivery = 142,
        ReadyToEditDeliveryNoteAddItems = 143,
        ReadyToEditDraft = ReadyToEditDeliveryNote,
        ReadyToEditInvoice = IssuedInvoices,
        ReadyToEdit_DeliveryNote = 146,
        /// <summary>
        /// RegisterDefaultState equals ReadyToEditCompound (11), not the zero member, so it is not
        /// the same as default(RegisterInvoiceState).
        /// </summary>
        RegisterDefaultState = ReadyToEditCompound,
        RegisterInvoiceBusy = 148,
        RegisterInvoiceReadyToEdit = TechnicalCorrection,
        RegisterMenu = 150,
        RegisterNavigationPaymentOptionsState = SelectingPaymentOptions,
        RegisterNavigationPaymentOptionsStateDeliveryNote = 152,
        RegisterNavigationReadyToEditDeliveryNoteState = 153,
        RegisterReports = Reports,
        RestoredInvoice = TechnicalCorrection,
        ReturnDeliveryNote = 156,
        ReturnInvoice = 157,
        SaleOfGoods = ReadyToEdit,
        SalesInvoicesFinish = LogoutLastInvoiceInfo,
        SalesInvoicesList = IssuedInvoices,
        SalesInvoicesStart = ReadyToEditWithLastInvoiceInfo,
        ScanItem = ReadyToEdit,
        Search = 163,
        SelectPaymentType = 164,
        Settings = RegisterSettings,
        ShowPaymentCompleted = SelectingPaymentOptions,
        Start = IssuedDeliveryNotes,
        Startup = 168,
        StornoSelected = 169,
        Synchronization = Synchronize,
        SynchronizationRunning = Synchronize,
        TechOperation = 172,
        TechnicalCorrectionEdit = 173,
        /// <summary>
        /// Undefined is a real member with the value 174. It is neither the zero default nor any of
        /// the unassigned numbers.
        /// </summary>
        Undefined = 174,
        ViewDocument = 175,
        ViewingDeliveryNote = IssuedDeliveryNotes,
        VoucherSell = 177
    }

    /// <summary>
    /// Describes a change between RegisterInvoiceState values. Params is not initialised, so it can
    /// be null.
    /// </summary>
    public class RegisterStateChanged
    {
        /// <summary>
        /// On a new instance that has not been assigned, both state properties read as
        /// IssuedInvoices (0), the same as when that state is set on purpose.
        /// </summary>
        public RegisterInvoiceState PreviousState { get; set; }
        public RegisterInvoiceState State { get; set; }
        public RegisterPortraitState PortaitState { get; set; }
        public RegisterPortraitState PreviousPortraitState { get; set; }
        /// <summary>
        /// Keys use the default string comparer, so lookups are case-sensitive. Values are
        /// nullable, so a key that is present can still map to null.
        /// </summary>
        public Dictionary<string, object?> Params { get; set; }
    }

    /// <summary>
    /// Criteria for locating one invoice. Empty string IDs and zero numbers are the unset defaults.
    /// </summary>
    public class SelectedInvoiceSearchParam
    {
        public int Year { get; set; }
        /// <summary>
        /// Starting as string.Empty means a new instance holds no null here, though nullable
        /// annotations only warn and do not stop a caller from assigning null.
        /// </summary>
        public string BusinessPremiseId { get; set; } = string.Empty;
        public string ElectronicDeviceId { get; set; } = string.Empty;
        public int InvoiceNumber { get; set; }
        /// <summary>
        /// Both flags start false; the explicit initialisers give the same value bool would have by
        /// default.
        /// </summary>
        public bool Unfiscalized { get; set; } = false;
        public bool Unsynchronized { get; set; } = false;
    }
}
