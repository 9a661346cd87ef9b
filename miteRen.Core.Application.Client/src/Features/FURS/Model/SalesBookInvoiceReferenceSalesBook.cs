/*
 * Points a sales-book entry at an earlier sales-book record through its issue date and an
 * identifier that is created non-null.
 */
using System;
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

public class SalesBookInvoiceReferenceSalesBook
{
    [JsonPropertyName("ReferenceSalesBookIssueDate")]
    public DateTime ReferenceSalesBookIssueDate { get; set; }

    [JsonPropertyName("ReferenceSalesBookIdentifier")]
    public SalesBookIdentifierType ReferenceSalesBookIdentifier { get; set; } = new SalesBookIdentifierType();
}
