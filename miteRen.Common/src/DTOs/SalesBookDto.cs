namespace miteRen.Common.DTOs;

/// <summary>
/// An invoice written by hand in the paper sales book, to be linked to the electronic invoice.
/// </summary>
public class SalesBookDto
{
    public string InvoiceNumber { get; set; } = string.Empty;
    public DateTime IssueDateTime { get; set; }
    public string SerialNumber { get; set; } = string.Empty;
}
