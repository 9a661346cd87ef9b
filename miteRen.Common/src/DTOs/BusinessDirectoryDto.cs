/*
 * Models a business directory record for a legal person, with nested transaction accounts and
 * contacts. Every scalar member in the three classes is nullable, so a missing value stays null
 * rather than becoming zero or empty. Only the two lists get a starting value.
 */
namespace miteRen.Common.DTOs;

using System;
using System.Collections.Generic;
using System.Numerics;

public class BusinessDirectoryDto
{
    public string? ID { get; set; }
    public string? ShortName { get; set; }
    public string? FullName { get; set; }
    public string? Address { get; set; }
    public string? TaxNumber { get; set; }
    public string? CompanyRegistrationNumber { get; set; }
    public string? Sector { get; set; }
    public string? Activity { get; set; }
    public string? Taxpayer { get; set; }
    public int? NumberOfBlockedTransactionAccounts { get; set; }
    public int? NumberOfAllTransactionAccounts { get; set; }
    public DateTime? DateBlockFirst { get; set; }
    public DateTime? DateBlockAll { get; set; }
    public DateTime? DateBlockLast { get; set; }
    public DateTime? DateBlockLastAll { get; set; }
    public bool? ChangeTaxpayer { get; set; }
    public string? PostalCode { get; set; }
    public string? ActivityTitle { get; set; }
    public string? ActivityTitleEnglish { get; set; }
    public DateTime? DateClosed { get; set; }
    /// <summary>
    /// Starts as an empty list, so a record with no accounts can be iterated without a null check.
    /// </summary>
    public List<LegalPersonTransactionAccount> ListTransactionAccount { get; set; } = new();
    public string? CountryCode { get; set; }
    public string? Budgetary { get; set; }
    public List<LegalPersonContact> ContactList { get; set; } = new();
}

/// <summary>
/// One transaction account of a business directory record, held in ListTransactionAccount.
/// </summary>
public class LegalPersonTransactionAccount
{
    public string? TransactionAccount { get; set; }
    public int? EAccount { get; set; }
    public string? IBAN { get; set; }
    public string? BIC { get; set; }
    public string? CountryCode { get; set; }
    public string? BankName { get; set; }
    /// <summary>
    /// IsForeignAccount and Closed are nullable ints, not bools, so any integer value passes
    /// through unchanged.
    /// </summary>
    public int? IsForeignAccount { get; set; }
    public int? Closed { get; set; }
    /// <summary>
    /// This is a string, unlike the DateTime? DateClosed on the record itself, so no date parsing
    /// happens in this class.
    /// </summary>
    public string? DateClosed { get; set; }
}

/// <summary>
/// One contact entry of a record; Type is a nullable int, and no meanings for it are defined here.
/// </summary>
public class LegalPersonContact
{
    public int? Type { get; set; }
    public string? Contact { get; set; }
    public string? Name { get; set; }
}
