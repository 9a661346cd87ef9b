namespace miteRen.Common.DTOs;

/// <summary>
/// One invoice as the register (cash book) sees it: its numbers, customer and the amount paid in
/// cash and by other means.
/// </summary>
public class RegisterInvoiceDto
{
    public string Id { get; set; } = string.Empty;
    public string RegisterId { get; set; } = string.Empty;
    public string WarehouseCode { get; set; } = string.Empty;
    public string Number { get; set; } = string.Empty;
    public int? Year { get; set; }
    public DateTime? Date { get; set; }
    public string FURSNumber { get; set; } = string.Empty;
    public int? FURSNumberInt { get; set; }
    public string BusinessPremiseId { get; set; } = string.Empty;
    public string ElectronicDeviceId { get; set; } = string.Empty;
    public string LegalPersonId { get; set; } = string.Empty;
    public string LegalPersonName { get; set; } = string.Empty;
    public string LegalPersonTaxNumber { get; set; } = string.Empty;
    public decimal? Cash { get; set; }
    public decimal? Cards { get; set; }
    public decimal? Amount { get; set; }
}
