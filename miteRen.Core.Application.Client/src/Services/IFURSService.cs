/*
 * Builds and sends FURS invoice requests. SendInvoice may return null, and ErrorCode and Message
 * are read-only properties kept apart from that result.
 */
using miteRen.Core.Application.Client.Features.FURS.Model;

namespace miteRen.Core.Application.Client.Services;

public interface IFURSService
{
    bool Test { get; set; }
    string ErrorCode { get; }
    string Message { get; }
    bool IgnorirajNapakeStrezniskegaCertifikata { get; set; }

    Task<bool> Ping();
    InvoiceRequest NewInvoiceRequest(bool salesBook = false);
    Task<InvResp?> SendInvoice(InvoiceRequestWrapper invoiceRequest, bool forceFail = false);
    void ResetClient();
}
