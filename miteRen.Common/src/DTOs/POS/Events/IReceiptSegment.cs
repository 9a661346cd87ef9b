using miteRen.Common.DTOs.Document.Receipt;

namespace miteRen.Common.DTOs.POS.Events;

/// <summary>
/// A receipt segment: the receipt it belongs to, and where validation errors about it go.
/// </summary>
public interface IReceiptSegment
{
    ReceiptDto Document { get; set; }

    void AddValidationError(string validationMessage);
}
