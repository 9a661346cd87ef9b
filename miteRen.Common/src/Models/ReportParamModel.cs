/*
 * Names the default report for three cases: invoices on roll paper, invoices on A4 and delivery
 * notes on A4. Each property is tagged with its report type, its paper type and a dotted
 * DisplayName. All three are nullable strings that start null.
 */
using miteRen.Common.Attributes;
using miteRen.Common.Enumerations.Report;
using System.ComponentModel;

namespace miteRen.Common.Models;

[Serializable]
public class ReportParamModel : BaseParamModel
{
    [ReportType(ReportType.Invoice)]
    [ReportPaper(PaperType.ROLLPAPER)]
    [DisplayName("DefaultReport.DefaultInvoiceReport")]
    public string? DefaultInvoiceReport { get; set; }

    [ReportType(ReportType.Invoice)]
    [ReportPaper(PaperType.A4)]
    [DisplayName("DefaultReport.DefaultA4InvoiceReport")]
    public string? DefaultA4InvoiceReport { get; set; }

    [ReportType(ReportType.DeliveryNote)]
    [ReportPaper(PaperType.A4)]
    [DisplayName("DefaultReport.DefaultDeliveryNoteReport")]
    public string? DefaultDeliveryNoteReport { get; set; }
}
