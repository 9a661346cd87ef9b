/*
 * Meets the shared contract through the subsegment's ParentReceiptSegment. The receipt document
 * and its validation errors therefore live on the parent segment, not on the subsegment.
 */
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Receipt;
using miteRen.Common.DTOs.POS.Events;

namespace miteRen.Common.DTOs.POS.Interfaces;

public interface IReceiptRemoteSubsegmentProcessor : IReceiptRemoteSegmentOrSubsegmentProcessor
{
    ReceiptSubsegment Data { get; set; }


    ReceiptDto IReceiptRemoteSegmentOrSubsegmentProcessor.Data 
    {
        get => Data.ParentReceiptSegment.Document;
        // The null check covers only Data. A null ParentReceiptSegment still throws on set, and so
        // does any get when either is null.
        set { if (Data != null) Data.ParentReceiptSegment.Document = value; }
    }


    public void AddValidationError(string validationMessage) => Data.ParentReceiptSegment.AddValidationError(validationMessage);

    void IReceiptRemoteSegmentOrSubsegmentProcessor.AddValidationError(string validationMessage) => Data.ParentReceiptSegment.AddValidationError(validationMessage);
}
