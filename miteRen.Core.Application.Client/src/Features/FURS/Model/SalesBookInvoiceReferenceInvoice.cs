/*
 * Points a sales-book entry at an earlier invoice through a non-null identifier and that invoice's
 * issue date and time.
 */
using System;
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

public class SalesBookInvoiceReferenceInvoice
{
    [JsonPropertyName("ReferenceInvoiceIdentifier")]
    public IdentifierType ReferenceInvoiceIdentifier { get; set; } = new IdentifierType();

    [JsonPropertyName("ReferenceInvoiceIssueDateTime")]
    public DateTime ReferenceInvoiceIssueDateTime { get; set; }
}
