namespace miteRen.Common.DTOs.POS.Events;

/// <summary>
/// A part of a receipt segment; its receipt and errors are those of the parent segment.
/// </summary>
public class ReceiptSubsegment
{
    public IReceiptSegment ParentReceiptSegment { get; set; } = null!;
}
