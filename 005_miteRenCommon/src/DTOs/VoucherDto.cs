namespace miteRen.Common.DTOs;

/// <summary>A voucher (an item sold with its own serial number) as the back end keeps it.</summary>
public class VoucherDto
{
    public string ItemCode { get; set; } = string.Empty;
    public string Serial { get; set; } = string.Empty;
    public decimal? Price { get; set; }
    public int? ValidMonths { get; set; }
    public DateTime? IssueDateTime { get; set; }
    public DateTime? SaleDateTime { get; set; }
    public DateTime? UsageDateTime { get; set; }
}
