namespace miteRen.Common.DTOs;

/// <summary>
/// A voucher serial of a voucher item, with its issue, sale and usage times; it is valid for
/// ValidMonths months from the sale.
/// </summary>
public class VoucherDto
{
    public string Serial { get; set; } = string.Empty;
    public string ItemCode { get; set; } = string.Empty;
    public decimal? Price { get; set; }
    public int ValidMonths { get; set; }
    public DateTime? IssueDateTime { get; set; }
    public DateTime? SaleDateTime { get; set; }
    public DateTime? UsageDateTime { get; set; }
}
