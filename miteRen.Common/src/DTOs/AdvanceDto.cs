/*
 * Carries one advance's identifiers, date and nullable amounts, plus a ChangeStatus value.
 */
namespace miteRen.Common.DTOs;

using miteRen.Common.Enumerations;

public class AdvanceDto
{
    public string? AdvanceId { get; set; }
    public string ItemCode { get; set; } = string.Empty;
    public string InternalNumber { get; set; } = string.Empty;
    public int? Year { get; set; }
    public DateTime? Date { get; set; }
    /// <summary>
    /// The amounts are independent nullable values; nothing here derives Available from Recieved or
    /// Used.
    /// </summary>
    public decimal? Recieved { get; set; }
    public decimal? Used { get; set; }
    public decimal? Available { get; set; }
    public bool IsWholesale { get; set; }
    public decimal? Using { get; set; }
    public ChangeStatus ChangeStatus { get; set; }
}
