/*
 * Holds the start and end of a date range.
 */
namespace miteRen.Common.UI.Shared.Model;

public class DateSelectorViewModel
{
    public DateTime DateFrom { get; set; }

    public DateTime DateTo { get; set; }
}
