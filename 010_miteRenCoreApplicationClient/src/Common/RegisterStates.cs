using System.Collections.Generic;

namespace miteRen.Core.Application.Client.Common
{
    /// <summary>
    /// Explicit numeric values, so changing or reordering members alters any stored or compared
    /// integer values.
    /// </summary>
    public enum RegisterState
    {
        SetupWizard = 0,
        PrinterFix = 1,
        DeviceContextRequired = 2,
        CashierContextRequired = 3,
        Ready = 4
    }

    /// <summary>
    /// Workflow states for the register screen. The explicit numbers keep existing values stable
    /// when new states are added.
    /// </summary>
    public enum RegisterInvoiceState
    {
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
        Reports = 19
    }

    /// <summary>
    /// Describes a change between RegisterInvoiceState values. Params is not initialised, so it can
    /// be null.
    /// </summary>
    public class RegisterStateChanged
    {
        public RegisterInvoiceState PreviousState { get; set; }
        public RegisterInvoiceState State { get; set; }
        public Dictionary<string, object?> Params { get; set; }
    }

    /// <summary>
    /// Criteria for locating one invoice. Empty string IDs and zero numbers are the unset defaults.
    /// </summary>
    public class SelectedInvoiceSearchParam
    {
        public int Year { get; set; }
        public string BusinessPremiseId { get; set; } = string.Empty;
        public string ElectronicDeviceId { get; set; } = string.Empty;
        public int InvoiceNumber { get; set; }
        public bool Unfiscalized { get; set; } = false;
        public bool Unsynchronized { get; set; } = false;
    }
}
