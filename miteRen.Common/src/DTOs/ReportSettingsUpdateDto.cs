/*
 * A partial update for the three default report choices, copied onto a ReportParamModel.
 */
namespace miteRen.Common.DTOs;

using System;
using miteRen.Common.Models;

public class ReportSettingsUpdateDto
{
    public string? DefaultInvoiceReport { get; set; }
    public string? DefaultA4InvoiceReport { get; set; }
    public string? DefaultDeliveryNoteReport { get; set; }

    /// <summary>
    /// Each null member keeps the target's value and each non-null one replaces it;
    /// CompanySettingsUpdateDto calls this only after making sure the target exists.
    /// </summary>
    public void ApplyTo(ReportParamModel target)
    {
        ArgumentNullException.ThrowIfNull(target);

        target.DefaultInvoiceReport = DefaultInvoiceReport ?? target.DefaultInvoiceReport;
        target.DefaultA4InvoiceReport = DefaultA4InvoiceReport ?? target.DefaultA4InvoiceReport;
        target.DefaultDeliveryNoteReport = DefaultDeliveryNoteReport ?? target.DefaultDeliveryNoteReport;
    }
}
