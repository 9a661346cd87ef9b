/*
 * Holds the header of a document: where and when it was issued, the customer's details, warehouse,
 * cashier, status, print copies and a draft name. ToLegalPersonDto turns the customer fields into
 * a LegalPersonInfoDto, using CustomerTempId to choose the response and selection type. GetValue
 * reads any property by name through reflection.
 */
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using System.Reflection;

namespace miteRen.Common.DTOs.Document;

public class DocumentHeadDto
{
    public string Id { get; set; } = string.Empty;
    public string BusinessPremiseId { get; set; } = string.Empty;
    public string ElectronicDeviceId { get; set; } = string.Empty;
    public DateTime? IssueDateTime { get; set; }

    public string CustomerId { get; set; } = string.Empty;
    public string CustomerName { get; set; } = string.Empty;
    public string CustomerAddress { get; set; } = string.Empty;
    public string CustomerStreetNumber { get; set; } = string.Empty;
    public string CustomerPost { get; set; } = string.Empty;
    public string CustomerCity { get; set; } = string.Empty;
    public string CustomerCountry { get; set; } = string.Empty;
    public string CustomerRegistrationNumber { get; set; } = string.Empty;
    public string CustomerVAT { get; set; } = string.Empty;
    public string CustomerIBANNumber { get; set; } = string.Empty;
    public string CustomerPhoneNumber { get; set; } = string.Empty;
    public string CustomerGSM { get; set; } = string.Empty;
    public string CustomerEMail { get; set; } = string.Empty;
    public int CustomerTempId { get; set; }
    public VATLiability CustomerVATLiability { get; set; }
    public string CustomerIdentificationNumber
    {
        get
        {
            // Only a VAT-liable customer gets an identification number: CustomerVAT "12345678"
            // gives "SI12345678", and any other liability gives an empty string whatever
            // CustomerVAT holds.
            if (CustomerVATLiability == VATLiability.Yes)
            {
                return "SI" + CustomerVAT;
            }
            else
            {
                return String.Empty;
            }
        }
    }

    /// <summary>
    /// Unlike the other customer strings this has no initializer, so it starts as null.
    /// </summary>
    public string CustomerTypeId { get; set; }

    public decimal? CustomerDiscount { get; set; }
    public bool SaveToCodeTable { get; set; } = true;

    public string WarehouseId { get; set; } = string.Empty;
    public string CashierId { get; set; } = string.Empty;
    public DocumentStatus? DocumentStatus { get; set; }

    public List<DocumentPrintCopyDto> PrintCopies { get; set; } = [];

    public string DraftName { get; set; } = string.Empty;

    public virtual LegalPersonInfoDto ToLegalPersonDto()
    {
        // CustomerTempId 0 maps to LocalDB and Normal, 1 to NotFound and New, and any other value,
        // negatives included, to NotFound and NewManual; a null CustomerDiscount becomes 0.
        return new LegalPersonInfoDto()
        {
            Id = CustomerId,
            Name = CustomerName,
            Address = CustomerAddress,
            StreetNumber = CustomerStreetNumber,
            PostCode = CustomerPost,
            City = CustomerCity,
            CountryCode = CustomerCountry,
            VatNumber = CustomerVAT,
            RegistrationNumber = CustomerRegistrationNumber,
            VATLiability = CustomerVATLiability,
            ResponseType = ((CustomerTempId == 0) ? LegalPersonResponse.LocalDB : LegalPersonResponse.NotFound),
            SelectionType = ((CustomerTempId == 0) ? LegalPersonSelectionType.Normal :
                                                       (CustomerTempId == 1) ? LegalPersonSelectionType.New :
                                                                               LegalPersonSelectionType.NewManual),
            EMail = CustomerEMail,
            IdentificationNumber = CustomerIdentificationNumber,
            IBANNumber = CustomerIBANNumber,
            PhoneNumber = CustomerPhoneNumber,
            GSM = CustomerGSM,
            Discount = CustomerDiscount.GetValueOrDefault(),
        };
    }

    public object? GetValue(string PropertyName)
    {
        // The name must match exactly, since string.Equals is case-sensitive and ordinal; the
        // first match is used, and null comes back both for an unknown name and for a property
        // whose value is null.
        return this.GetAllProperties()
            .Where<PropertyInfo>(f => f.Name.Equals(PropertyName))
            .FirstOrDefault()
            ?.GetValue(this);
    }
}
