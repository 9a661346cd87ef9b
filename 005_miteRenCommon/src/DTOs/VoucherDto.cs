namespace miteRen.Common.DTOs;

/// <summary>
/// One voucher serial: the voucher item it belongs to, its value and when it was issued, sold and
/// used (null while that has not happened).
/// </summary>
public class VoucherDto
{
    public string ItemCode { get; set; } = string.Empty;
    public string Serial { get; set; } = string.Empty;
    public decimal Price { get; set; }
    public DateTime? IssueDateTime { get; set; }
    public DateTime? SaleDateTime { get; set; }
    public DateTime? UsageDateTime { get; set; }
}
