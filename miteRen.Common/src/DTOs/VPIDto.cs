using System;
using System.Collections.Generic;

namespace miteRen.Common.DTOs
{
    /// <summary>
    /// Data Transfer Object for VPI information.
    /// </summary>
    public class VPIDto
    {
        /// <summary>
        /// Taxpayer's identification number in ITMS.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Short name of the taxpayer
        /// </summary>
        public string ShortName { get; set; }


        /// <summary>
        /// Full name of the taxpayer.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Address of the taxpayer.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Tax number of the taxpayer.
        /// </summary>
        public string TaxNumber { get; set; }

        /// <summary>
        /// Company's registration number of the taxpayer.
        /// </summary>
        public string CompanyRegistrationNumber { get; set; }

        /// <summary>
        /// Sector of activity of the taxpayer.
        /// </summary>
        public string Sector { get; set; }

        /// <summary>
        /// Main activity in which the taxpayer mainly operates.
        /// </summary>
        public string Activity { get; set; }

        /// <summary>
        /// The purpose of this field is not documented, unlike its neighbours, and it is kept as
        /// free text.
        /// </summary>
        public string Taxpayer { get; set; }

        /// <summary>
        /// Number of blocked transaction accounts for the taxpayer.
        /// </summary>
        public int? NumberOfBlockedTransactionAccounts { get; set; }

        /// <summary>
        /// Number of all transaction accounts for the taxpayer.
        /// </summary>
        public int? NumberOfAllTransactionAccounts { get; set; }

        /// <summary>
        /// Date of first block for transaction accounts.
        /// </summary>
        public DateTime? DateBlockFirst { get; set; }

        /// <summary>
        /// Date when all transaction accounts are blocked
        /// </summary>
        public DateTime? DateBlockAll { get; set; }

        /// <summary>
        /// Date of last accounts block
        /// </summary>
        public DateTime? DateBlockLast { get; set; }

        /// <summary>
        /// The date when all transaction accounts are blocked for the last time.
        /// </summary>
        public DateTime? DateBlockLastAll { get; set; }

        /// <summary>
        /// Change taxpayer's account data
        /// </summary>
        public bool? ChangeTaxpayer { get; set; }

        /// <summary>
        /// Post code address of the taxpayer.
        /// </summary>
        public string PostalCode { get; set; }

        /// <summary>
        /// Any extra information about activity.
        /// </summary>
        public string ActivityTitle { get; set; }

        /// <summary>
        /// Any extra information about activity in English.
        /// </summary>
        public string ActivityTitleEnglish { get; set; }

        /// <summary>
        /// Date when the taxpayer is closed.
        /// </summary>
        public DateTime? DateClosed { get; set; }

        /// <summary>
        /// Stored as a nullable int here, while VPITransactionAccount.CountryCode is a string, so
        /// comparing the two needs a conversion.
        /// </summary>
        public int? CountryCode { get; set; }

        /// <summary>
        /// Budgetary
        /// </summary>
        public string Budgetary { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so a taxpayer with no accounts or contacts can
        /// be enumerated without a null check.
        /// </summary>
        public List<VPITransactionAccount> ListTransactionAccount { get; set; } = new List<VPITransactionAccount>();
        public List<VPIContact> ContactList { get; set; } = new List<VPIContact>();
    }

    /// <summary>
    /// Represents a transaction account associated with a VPI entry.
    /// </summary>
    public class VPITransactionAccount
    {
        /// <summary>
        /// Number of transaction account.
        /// </summary>
        public string TransactionAccount { get; set; }

        /// <summary>
        /// Flag represented as int where: 1 - taxpayer is register in ePoslovanje; 0- taxpayer isn't registered in ePoslovanje.
        /// </summary>
        public int? EAccount { get; set; }

        /// <summary>
        /// IBAN of transaction account.
        /// </summary>
        public string IBAN { get; set; }

        /// <summary>
        /// BIC of transaction account.
        /// </summary>
        public string BIC { get; set; }

        /// <summary>
        /// Country code of transaction account.
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// Bank Name.
        /// </summary>
        public string BankName { get; set; }

        /// <summary>
        /// Is transaction account foreign.
        /// </summary>
        public int? IsForeignAccount { get; set; }

        /// <summary>
        /// Is transaction account closed.
        /// </summary>
        public int? Closed { get; set; }

        /// <summary>
        /// The date when the transaction account was closed.
        /// </summary>
        public string DateClosed { get; set; }
    }

    /// <summary>
    /// Represents a contact associated with a VPI entry.
    /// </summary>
    public class VPIContact
    {
        /// <summary>
        /// Type of contact
        /// </summary>
        public int? Type { get; set; }

        /// <summary>
        /// Contact (email/phone/fax address)
        /// </summary>
        public string Contact { get; set; }

        /// <summary>
        /// Person name
        /// </summary>
        public string Name { get; set; }
    }
}
