/*
 * Pairs a string Id, empty by default, with a decimal Value.
 */
namespace miteRen.Device.Common.Model.Reporting;

public class SummaryItem
{
    public string Id { get; set; } = string.Empty;

    public decimal Value { get; set; }
}
