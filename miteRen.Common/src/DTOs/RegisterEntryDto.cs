/*
 * One entry in a register, recording an inflow or expense with its dates, linked invoice, legal
 * person, warehouse and sync flags. A new entry gets a fresh Id from GuidHelper.GetUUID, Type
 * Inflow, BookingType Invoice and ExpenseType "0"; dates, amounts, years and invoice numbers start
 * null.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Utils;

using System;
using System.Collections.Generic;

namespace miteRen.Common.DTOs
{
    public class RegisterEntryDto
    {
        public string Id { get; set; } = GuidHelper.GetUUID();
        public string Number { get; set; } = string.Empty;
        public RegisterEntryType Type { get; set; } = RegisterEntryType.Inflow;
        public string ExpenseType { get; set; } = "0";
        public string ExpenseName { get; set; } = string.Empty;
        /// <summary>
        /// GetValueOrDefault turns a missing Date into DateTime.MinValue, so the text is that date
        /// in the current culture's short date pattern rather than an exception.
        /// </summary>
        public string DateString => this.Date.GetValueOrDefault().ToShortDateString();
        public RegisterEntryBookingType BookingType { get; set; } = RegisterEntryBookingType.Invoice;
        public string RegisterId { get; set; } = string.Empty;
        public string RegisterName { get; set; } = string.Empty;
        public string Note { get; set; } = string.Empty;
        public int? Year { get; set; } = null;
        public DateTime? Date { get; set; } = null;
        public decimal? Inflow { get; set; } = null;
        public decimal? Expense { get; set; } = null;
        public int? InvoiceYear { get; set; } = null;
        public int? InvoiceNumber { get; set; } = null;
        /// <summary>
        /// Starts null, unlike the other plain string fields, which start empty.
        /// </summary>
        public string InternalInvoiceNumber { get; set; } = null;
        public DateTime? DateInflow { get; set; } = null;
        public DateTime? OriginalDate { get; set; } = null;
        public DateTime? TransferDate { get; set; } = null;
        public bool IsSynced { get; set; } = false;

        public bool IsOffline { get; set; } = false;
        public string BusinessPremiseId { get; set; } = string.Empty;
        public string ElectronicDeviceId { get; set; } = string.Empty;
        public string? LegalPersonId { get; set; } = null;
        public string? LegalPersonName { get; set; } = null;
        public string WarehouseCode { get; set; } = string.Empty;
        public string WarehouseName { get; set; } = string.Empty;
        public string OriginalRegister { get; set; } = string.Empty;
        public string LedgerAccount { get; set; } = string.Empty;
    }
}
