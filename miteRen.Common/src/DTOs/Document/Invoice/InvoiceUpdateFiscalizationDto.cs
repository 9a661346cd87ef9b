/*
 * Carries the results of fiscalizing one invoice, identified by InvoiceId, back for storage:
 * assigned numbers, premise and device, ZOI and EOR, void and document status, FURS log entries
 * and synchronization status.
 */
namespace miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using System.Collections.Generic;

public class InvoiceUpdateFiscalizationDto
{
    public string Id { get; set; } = string.Empty;
    public string InvoiceId { get; set; } = string.Empty;
    public string InternalInvoiceNumber { get; set; } = string.Empty;
    public int? Year { get; set; }
    public int? InvoiceNumber { get; set; }
    public string BusinessPremiseId { get; set; } = "";
    public string ElectronicDeviceId { get; set; } = "";
    public string ZOI { get; set; } = string.Empty;
    public string EOR { get; set; } = string.Empty;
    public InvoiceVoidStatus VoidStatus { get; set; }
    public DocumentStatus? InvoiceStatus { get; set; }
    public List<FURSLogDto> FURSLogs { get; set; } = [];
    public SynchronizationStatus? SynchronizationStatus { get; set; } // to find invoices which needs to be synchronized
}
