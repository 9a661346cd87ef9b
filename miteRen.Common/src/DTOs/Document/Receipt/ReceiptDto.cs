namespace miteRen.Common.DTOs.Document.Receipt;

/// <summary>
/// The receipt document that remote segment processors validate; no caller reads a member of it
/// yet.
/// </summary>
public class ReceiptDto
{
}
