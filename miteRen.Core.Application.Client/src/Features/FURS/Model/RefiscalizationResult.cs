/*
 * Tracks a refiscalization run. The expected count is fixed at construction and callers raise
 * SuccessfullCount. Finished is true only when the remainder is exactly zero.
 */
namespace miteRen.Core.Application.Client.Features.FURS.Model;

public class RefiscalizationResult
{
    public RefiscalizationResult(int invoicesToFiskalize)
    {
        InvoicesToFiskalize = invoicesToFiskalize;
        SuccessfullCount = 0;
        Message=string.Empty;
    }

    public bool Finished => UnsuccessfullCount == 0;
    private int InvoicesToFiskalize { get; set; }
    public int SuccessfullCount { get; set; }
    public int UnsuccessfullCount => (InvoicesToFiskalize - SuccessfullCount);
    public string Message { get; set; }
}
