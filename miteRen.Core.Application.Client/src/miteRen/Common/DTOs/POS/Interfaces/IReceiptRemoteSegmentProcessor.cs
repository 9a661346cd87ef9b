/*
 * Lets a processor that holds an IReceiptSegment meet the shared contract. It forwards the receipt
 * document and validation errors to that segment.
 */
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Receipt;
using miteRen.Common.DTOs.POS.Events;

namespace miteRen.Common.DTOs.POS.Interfaces;

public interface IReceiptRemoteSegmentProcessor : IReceiptRemoteSegmentOrSubsegmentProcessor
{
    IReceiptSegment Data { get; set; }

    ReceiptDto IReceiptRemoteSegmentOrSubsegmentProcessor.Data
    {
        get => Data.Document;
        // A set while Data is null is silently ignored. A get throws NullReferenceException
        // instead.
        set { if (Data != null) Data.Document = value; }
    }

    public void AddValidationError(string validationMessage) => Data.AddValidationError(validationMessage);

    void IReceiptRemoteSegmentOrSubsegmentProcessor.AddValidationError(string validationMessage) => Data.AddValidationError(validationMessage);
}
