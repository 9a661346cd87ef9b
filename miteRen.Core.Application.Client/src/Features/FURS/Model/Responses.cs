/*
 * Response holders: InvoiceRespWrapper nests an InvoiceResponse created up front, and InvResp
 * carries a success flag and two identifiers that default to empty.
 */
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

public class InvoiceRespWrapper
{
    public InvoiceResponse InvoiceResponse { get; set; } = new();
}

public class InvResp
{
    public bool Success { get; set; }
    public string ProtectedId { get; set; } = string.Empty;
    public string UniqueInvoiceId { get; set; } = string.Empty;
}
