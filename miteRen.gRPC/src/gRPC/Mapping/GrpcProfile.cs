/*
 * Registers the AutoMapper conversions between the application's DTOs and the generated gRPC
 * message types, in one direction or both depending on the pair. Most maps copy members by name,
 * but many replace null strings with empty ones and turn DateTime values into protobuf Timestamps.
 * Nullable dates either collapse to the year-one default or use a DateTime.MinValue sentinel so
 * that null survives a round trip. Document-style DTOs such as invoices, delivery notes and
 * register entries are not mapped field by field; the whole DTO is serialized to JSON into one
 * string member.
 */
using AutoMapper;
using Google.Protobuf.WellKnownTypes;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.gRPC.Protos;
using System.Text.Json;
namespace miteRen.gRPC.Mapping
{
  public class GrpcProfile : Profile
  {
    public GrpcProfile()
    {
      // The map lambdas capture this single options instance, so every document serialized by this
      // profile uses the same settings.
      var defaultSerializerOptions = new JsonSerializerOptions();
      // Protobuf string fields cannot hold null, so empty or null text becomes string.Empty. Each
      // nullable date falls back to default(DateTime), which is DateTime.MinValue. SpecifyKind
      // only relabels the value as UTC without shifting it, because Timestamp.FromDateTime rejects
      // non-UTC kinds; a local 14:00 is sent as 14:00 UTC. No reverse map exists, so the year-one
      // timestamp that stands for null is never read back here.
      this.CreateMap<BusinessDirectoryDto, BusinessDirectoryItem>()
        .ForMember(m => m.Taxpayer, opt => opt.MapFrom(p => string.IsNullOrEmpty(p.Taxpayer) ? string.Empty : p.Taxpayer))
        .ForMember(m => m.ActivityTitle, opt => opt.MapFrom(p => string.IsNullOrEmpty(p.ActivityTitle) ? string.Empty : p.ActivityTitle))
        .ForMember(m => m.ActivityTitleEnglish, opt => opt.MapFrom(p => string.IsNullOrEmpty(p.ActivityTitleEnglish) ? string.Empty : p.ActivityTitleEnglish))
        .ForMember(m => m.DateBlockFirst, opt => opt.MapFrom(p => Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateBlockFirst.GetValueOrDefault(), DateTimeKind.Utc))))
        .ForMember(m => m.DateBlockAll, opt => opt.MapFrom(p => Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateBlockAll.GetValueOrDefault(), DateTimeKind.Utc))))
        .ForMember(m => m.DateBlockLast, opt => opt.MapFrom(p => Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateBlockLast.GetValueOrDefault(), DateTimeKind.Utc))))
        .ForMember(m => m.DateBlockLastAll, opt => opt.MapFrom(p => Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateBlockLastAll.GetValueOrDefault(), DateTimeKind.Utc))))
        .ForMember(m => m.DateClosed, opt => opt.MapFrom(p => Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateClosed.GetValueOrDefault(), DateTimeKind.Utc))));
      // These maps rely on AutoMapper's convention of copying members that share the same name.
      this.CreateMap<LegalPersonTransactionAccount, TransactionAccount>();
      this.CreateMap<LegalPersonContact, Contact>();
      // VATLiability turns from an enum into a bool by comparing integer values with
      // VATLiability.Yes: Yes gives true and every other value gives false. LegalPersonType is
      // sent under the name Type. RegistrationNumber is the only string here with a guard against
      // null or empty.
      this.CreateMap<LegalPersonSearchDto, LegalPersonsSearchItem>()
        .ForMember(m => m.Id, opt => opt.MapFrom(p => p.Id))
        .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name))
        .ForMember(m => m.Address, opt => opt.MapFrom(p => p.Address))
        .ForMember(m => m.StreetNumber, opt => opt.MapFrom(p => p.StreetNumber))
        .ForMember(m => m.PostCode, opt => opt.MapFrom(p => p.PostCode))
        .ForMember(m => m.City, opt => opt.MapFrom(p => p.City))
        .ForMember(m => m.CountryCode, opt => opt.MapFrom(p => p.CountryCode))
        .ForMember(m => m.VatNumber, opt => opt.MapFrom(p => p.VatNumber))
        .ForMember(m => m.RegistrationNumber, opt => opt.MapFrom(p => !string.IsNullOrEmpty(p.RegistrationNumber) ? p.RegistrationNumber : string.Empty))
        .ForMember(m => m.IdentificationNumber, opt => opt.MapFrom(p => p.IdentificationNumber))
        .ForMember(m => m.IBANNumber, opt => opt.MapFrom(p => p.IBANNumber))
        .ForMember(m => m.PhoneNumber, opt => opt.MapFrom(p => p.PhoneNumber))
        .ForMember(m => m.EMail, opt => opt.MapFrom(p => p.EMail))
        .ForMember(m => m.VATLiability, opt => opt.MapFrom(p => (int)p.VATLiability == (int)Common.Enumerations.VATLiability.Yes))
        .ForMember(m => m.Country, opt => opt.MapFrom(p => p.Country))
        .ForMember(m => m.Type, opt => opt.MapFrom(p => p.LegalPersonType))
        .ForMember(m => m.PaymentInDays, opt => opt.MapFrom(p => p.PaymentInDays));
      // Mirror of the map above. The bool only rebuilds Yes or No, so an enum value other than
      // those two comes back as No after a round trip. An empty RegistrationNumber stays empty
      // rather than becoming null.
      this.CreateMap<LegalPersonsSearchItem, LegalPersonSearchDto>()
        .ForMember(m => m.Id, opt => opt.MapFrom(p => p.Id))
        .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name))
        .ForMember(m => m.Address, opt => opt.MapFrom(p => p.Address))
        .ForMember(m => m.StreetNumber, opt => opt.MapFrom(p => p.StreetNumber))
        .ForMember(m => m.PostCode, opt => opt.MapFrom(p => p.PostCode))
        .ForMember(m => m.City, opt => opt.MapFrom(p => p.City))
        .ForMember(m => m.CountryCode, opt => opt.MapFrom(p => p.CountryCode))
        .ForMember(m => m.VatNumber, opt => opt.MapFrom(p => p.VatNumber))
        .ForMember(m => m.RegistrationNumber, opt => opt.MapFrom(p => !string.IsNullOrEmpty(p.RegistrationNumber) ? p.RegistrationNumber : string.Empty))
        .ForMember(m => m.IdentificationNumber, opt => opt.MapFrom(p => p.IdentificationNumber))
        .ForMember(m => m.IBANNumber, opt => opt.MapFrom(p => p.IBANNumber))
        .ForMember(m => m.PhoneNumber, opt => opt.MapFrom(p => p.PhoneNumber))
        .ForMember(m => m.EMail, opt => opt.MapFrom(p => p.EMail))
        .ForMember(m => m.VATLiability, opt => opt.MapFrom(p => p.VATLiability ? Common.Enumerations.VATLiability.Yes : Common.Enumerations.VATLiability.No))
        .ForMember(m => m.Country, opt => opt.MapFrom(p => p.Country))
        .ForMember(m => m.LegalPersonType, opt => opt.MapFrom(p => p.Type))
        .ForMember(m => m.PaymentInDays, opt => opt.MapFrom(p => p.PaymentInDays));
      // With no member configuration, these maps depend entirely on the two types sharing member
      // names.
      this.CreateMap<LegalPersonTypeDto, TypeOfLegalPerson>();
      this.CreateMap<TypeOfLegalPerson, LegalPersonTypeDto>();
      // Each member is listed by hand even though source and target names match, so a new member
      // on either side is copied only if AutoMapper can pair it by name.
      this.CreateMap<CountryDto, Country>()
        .ForMember(m => m.Code, opt => opt.MapFrom(p => p.Code))
        .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name))
        .ForMember(m => m.Abbreviation, opt => opt.MapFrom(p => p.Abbreviation))
        .ForMember(m => m.EU, opt => opt.MapFrom(p => p.EU));
      this.CreateMap<Country, CountryDto>()
        .ForMember(m => m.Code, opt => opt.MapFrom(p => p.Code))
        .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name))
        .ForMember(m => m.Abbreviation, opt => opt.MapFrom(p => p.Abbreviation))
        .ForMember(m => m.EU, opt => opt.MapFrom(p => p.EU));
      // A null advance date is encoded as DateTime.MinValue marked UTC, the sentinel that the
      // reverse map checks for. A null AdvanceId becomes an empty string because the protobuf
      // field cannot hold null.
      this.CreateMap<AdvanceDto, AdvanceItem>()
        .ForMember(m => m.AdvanceId, opt => opt.MapFrom(p => p.AdvanceId != null ? p.AdvanceId : string.Empty))
        .ForMember(m => m.Date, opt => opt.MapFrom(p => p.Date != null ? Timestamp.FromDateTime(DateTime.SpecifyKind((DateTime)p.Date, DateTimeKind.Utc)) : Timestamp.FromDateTime(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc))));
      // A date equal to the MinValue sentinel becomes null again, and any other date is converted
      // with ToDateTime. A real DateTime.MinValue date therefore cannot be told apart from a
      // missing one. AdvanceId has the same null-to-empty guard as the forward map, so an empty id
      // does not come back as null.
      this.CreateMap<AdvanceItem, AdvanceDto>()
        .ForMember(m => m.AdvanceId, opt => opt.MapFrom(p => p.AdvanceId != null ? p.AdvanceId : string.Empty))
        .ForMember(m => m.Date, opt => opt.MapFrom(p => p.Date != Timestamp.FromDateTime(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc)) ? p.Date.ToDateTime() : (DateTime?)null));
      // The generic JsonSerializer.Serialize takes its type from the static type of p, so only the
      // members declared on InvoiceDto and its base types are written. The default options use no
      // naming policy, so JSON property names match the C# names and the reading side must accept
      // them. Other Invoice members are filled by name convention.
      this.CreateMap<InvoiceDto, Invoice>()
        .ForMember(m => m.SerializedInvoice, opt => opt.MapFrom(p => JsonSerializer.Serialize(p, defaultSerializerOptions)));
      // Each update DTO is serialized whole into the same SerializedInvoice field, so the receiver
      // has to know which DTO shape the JSON came from.
      this.CreateMap<Common.DTOs.Document.Invoice.InvoiceUpdateVoidDto, Invoice>()
        .ForMember(m => m.SerializedInvoice, opt => opt.MapFrom(p => JsonSerializer.Serialize(p, defaultSerializerOptions)));
      this.CreateMap<Common.DTOs.Document.Invoice.InvoiceUpdateFiscalizationDto, Invoice>()
        .ForMember(m => m.SerializedInvoice, opt => opt.MapFrom(p => JsonSerializer.Serialize(p, defaultSerializerOptions)));
      this.CreateMap<Common.DTOs.Document.Invoice.InvoiceUpdateRegisterDto, Invoice>()
        .ForMember(m => m.SerializedInvoice, opt => opt.MapFrom(p => JsonSerializer.Serialize(p, defaultSerializerOptions)));
      // The copied document and each of its lines are serialized separately. The line map starts
      // from InvoiceItemDto, so lines of other item types need a map of their own.
      this.CreateMap<ItemCopyDocumentDto, ItemCopyDocument>()
        .ForMember(m => m.SerializedDocument, opt => opt.MapFrom(p => JsonSerializer.Serialize(p, defaultSerializerOptions)));
      this.CreateMap<InvoiceItemDto, ItemCopyDocumentItem>()
        .ForMember(m => m.SerializedDocumentItem, opt => opt.MapFrom(p => JsonSerializer.Serialize(p, defaultSerializerOptions)));
      // Success is taken from IsSuccess because the names differ. The other members are listed by
      // hand even though their names already match.
      this.CreateMap<Common.Models.SetLoyalityPointsResponseModel, LoyalityPoints>()
        .ForMember(m => m.ErrorMessage, opt => opt.MapFrom(p => p.ErrorMessage))
        .ForMember(m => m.Success, opt => opt.MapFrom(p => p.IsSuccess))
        .ForMember(m => m.CustomerId, opt => opt.MapFrom(p => p.CustomerId))
        .ForMember(m => m.StartingBalance, opt => opt.MapFrom(p => p.StartingBalance))
        .ForMember(m => m.NewBalance, opt => opt.MapFrom(p => p.NewBalance));
      // The delivery note is carried as JSON in one string, serialized with the same shared
      // options as the invoices.
      this.CreateMap<DeliveryNoteDto, DeliveryNote>()
        .ForMember(m => m.SerializedDeliveryNote, opt => opt.MapFrom(p => JsonSerializer.Serialize(p, defaultSerializerOptions)));
      // Register entries and register invoices follow the same JSON-in-a-string pattern, with no
      // field-level mapping.
      this.CreateMap<RegisterEntryDto, RegisterEntry>()
        .ForMember(m => m.SerializedEntry, opt => opt.MapFrom(p => JsonSerializer.Serialize(p, defaultSerializerOptions)));
      this.CreateMap<RegisterInvoiceDto, RegisterInvoice>()
        .ForMember(m => m.SerializedInvoice, opt => opt.MapFrom(p => JsonSerializer.Serialize(p, defaultSerializerOptions)));
      // Each nullable voucher time becomes the MinValue sentinel when null. Otherwise it is
      // relabeled as UTC without any time-zone shift before conversion.
      this.CreateMap<VoucherDto, Voucher>()
        .ForMember(m => m.IssueDateTime, opt => opt.MapFrom(p => p.IssueDateTime != null ? Timestamp.FromDateTime(DateTime.SpecifyKind((DateTime)p.IssueDateTime, DateTimeKind.Utc)) : Timestamp.FromDateTime(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc))))
        .ForMember(m => m.SaleDateTime, opt => opt.MapFrom(p => p.SaleDateTime != null ? Timestamp.FromDateTime(DateTime.SpecifyKind((DateTime)p.SaleDateTime, DateTimeKind.Utc)) : Timestamp.FromDateTime(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc))))
        .ForMember(m => m.UsageDateTime, opt => opt.MapFrom(p => p.UsageDateTime != null ? Timestamp.FromDateTime(DateTime.SpecifyKind((DateTime)p.UsageDateTime, DateTimeKind.Utc)) : Timestamp.FromDateTime(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc))));
      // The three voucher dates use the same MinValue sentinel as the forward map, so a null
      // issue, sale or usage time round-trips as null. Any other timestamp is converted with
      // ToDateTime, which yields a DateTime of kind Utc.
      this.CreateMap<Voucher, VoucherDto>()
        .ForMember(m => m.IssueDateTime, opt => opt.MapFrom(p => p.IssueDateTime != Timestamp.FromDateTime(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc)) ? p.IssueDateTime.ToDateTime() : (DateTime?)null))
        .ForMember(m => m.SaleDateTime, opt => opt.MapFrom(p => p.SaleDateTime != Timestamp.FromDateTime(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc)) ? p.SaleDateTime.ToDateTime() : (DateTime?)null))
        .ForMember(m => m.UsageDateTime, opt => opt.MapFrom(p => p.UsageDateTime != Timestamp.FromDateTime(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc)) ? p.UsageDateTime.ToDateTime() : (DateTime?)null));
      // A null Date becomes the year-one default timestamp. Unlike the advance and voucher maps,
      // nothing here converts it back to null.
      this.CreateMap<SerialNumberDto, SerialNumberResponse>()
        .ForMember(m => m.ItemCode, opt => opt.MapFrom(p => p.ItemCode))
        .ForMember(m => m.Date, opt => opt.MapFrom(p => Timestamp.FromDateTime(DateTime.SpecifyKind(p.Date.GetValueOrDefault(), DateTimeKind.Utc))))
        .ForMember(m => m.DocumentId, opt => opt.MapFrom(p => p.DocumentId))
        .ForMember(m => m.DocumentType, opt => opt.MapFrom(p => p.DocumentType))
        .ForMember(m => m.LegalPersonId, opt => opt.MapFrom(p => p.LegalPersonId))
        .ForMember(m => m.Value, opt => opt.MapFrom(p => p.Value))
        .ForMember(m => m.WarehouseId, opt => opt.MapFrom(p => p.WarehouseId));
      // Date is converted with ToDateTime and has no sentinel check, so a serial number sent with
      // a null date returns as a non-null DateTime.MinValue of kind Utc, not as null.
      this.CreateMap<SerialNumberResponse, SerialNumberDto>()
        .ForMember(m => m.ItemCode, opt => opt.MapFrom(p => p.ItemCode))
        .ForMember(m => m.Date, opt => opt.MapFrom(p => p.Date.ToDateTime()))
        .ForMember(m => m.DocumentId, opt => opt.MapFrom(p => p.DocumentId))
        .ForMember(m => m.DocumentType, opt => opt.MapFrom(p => p.DocumentType))
        .ForMember(m => m.LegalPersonId, opt => opt.MapFrom(p => p.LegalPersonId))
        .ForMember(m => m.Value, opt => opt.MapFrom(p => p.Value))
        .ForMember(m => m.WarehouseId, opt => opt.MapFrom(p => p.WarehouseId));
      // A null LegalPersonId is sent as an empty string. A null Date becomes the year-one default
      // timestamp, as for serial numbers.
      this.CreateMap<BatchDto, BatchNumberResponse>()
        .ForMember(m => m.ItemCode, opt => opt.MapFrom(p => p.ItemCode))
        .ForMember(m => m.Amount, opt => opt.MapFrom(p => p.Amount))
        .ForMember(m => m.Date, opt => opt.MapFrom(p => Timestamp.FromDateTime(DateTime.SpecifyKind(p.Date.GetValueOrDefault(), DateTimeKind.Utc))))
        .ForMember(m => m.LegalPersonId, opt => opt.MapFrom(p => p.LegalPersonId != null ? p.LegalPersonId : string.Empty))
        .ForMember(m => m.Value, opt => opt.MapFrom(p => p.Value))
        .ForMember(m => m.WarehouseId, opt => opt.MapFrom(p => p.WarehouseId));
      // LegalPersonId and Date are copied back without null handling, so an id that started as
      // null comes back as an empty string. A date that started as null comes back as
      // DateTime.MinValue.
      this.CreateMap<BatchNumberResponse, BatchDto>()
        .ForMember(m => m.ItemCode, opt => opt.MapFrom(p => p.ItemCode))
        .ForMember(m => m.Amount, opt => opt.MapFrom(p => p.Amount))
        .ForMember(m => m.Date, opt => opt.MapFrom(p => p.Date.ToDateTime()))
        .ForMember(m => m.LegalPersonId, opt => opt.MapFrom(p => p.LegalPersonId))
        .ForMember(m => m.Value, opt => opt.MapFrom(p => p.Value))
        .ForMember(m => m.WarehouseId, opt => opt.MapFrom(p => p.WarehouseId));
      // Two members are renamed: Amount takes BalanceAmount and CardId takes CardNumber. A null
      // ExpirationDate is sent as the year-one default timestamp. There is no reverse map, so a
      // card message cannot be turned back into a LoyalityCardDto through this profile.
      this.CreateMap<LoyalityCardDto, LoyalityCard>()
        .ForMember(m => m.AcquiredBenefitAmount, opt => opt.MapFrom(p => p.AcquiredBenefitAmount))
        .ForMember(m => m.Amount, opt => opt.MapFrom(p => p.BalanceAmount))
        .ForMember(m => m.AvailableAmount, opt => opt.MapFrom(p => p.AvailableAmount))
        .ForMember(m => m.CardId, opt => opt.MapFrom(p => p.CardNumber))
        .ForMember(m => m.ExpirationDate, opt => opt.MapFrom(p => Timestamp.FromDateTime(DateTime.SpecifyKind(p.ExpirationDate.GetValueOrDefault(), DateTimeKind.Utc))))
        .ForMember(m => m.PointsAmount, opt => opt.MapFrom(p => p.PointsAmount))
        .ForMember(m => m.UsedAmount, opt => opt.MapFrom(p => p.UsedAmount))
        .ForMember(m => m.CustomerId, opt => opt.MapFrom(p => p.CustomerId));
    }
  }
}
