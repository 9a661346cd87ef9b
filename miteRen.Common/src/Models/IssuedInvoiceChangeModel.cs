/*
 * Holds three strings, name, reason and tag, each starting empty.
 */
namespace miteRen.Common.Models;

public class IssuedInvoiceChangeModel
{
    public string Name { get; set; } = string.Empty;
    public string Reason { get; set; } = string.Empty;
    public string Tag { get; set; } = string.Empty;
}
