/*
 * The contract shared by segment and subsegment processors: the receipt being processed, a
 * validated flag, and a sink for validation errors.
 */
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Receipt;

namespace miteRen.Common.DTOs.POS.Interfaces;

public interface IReceiptRemoteSegmentOrSubsegmentProcessor
{
    public ReceiptDto Data { get; set; }

    public bool Validated { get; set; }

    public void AddValidationError(string validationMessage); 
}
