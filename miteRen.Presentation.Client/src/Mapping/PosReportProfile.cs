/*
 * Registers AutoMapper maps that turn invoice, item, tax, payment, gift-card payment and company
 * DTOs into reporting models. The invoice map copies its scalar fields one by one, then fills the
 * nested customer in after-map steps. Invoice items and payments are converted through the element
 * maps declared later, since AutoMapper resolves maps across the whole configuration rather than
 * by declaration order. Every map except the invoice one also has a reverse.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Device.Common.Model.Reporting;

namespace miteRen.Presentation.Client.Mapping;

public class PosReportProfile : Profile
{
    public PosReportProfile()
    {
        // Copies takes the number of PrintCopies entries, not the list. The after-map steps assign
        // into dest.Customer, so a Customer object must already exist when member mapping ends, or
        // they throw. Address joins street and number with a space and trims, e.g. "Main St" and
        // "5" give "Main St 5", while a null number leaves "Main St".
        CreateMap<InvoiceDto, ReportInvoiceData>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => p.Id))
            .ForMember(m => m.BusinessPremiseId, opt => opt.MapFrom(p => p.BusinessPremiseId))
            .ForMember(m => m.CashierId, opt => opt.MapFrom(p => p.CashierId))
            .ForMember(m => m.DiscountInAmount, opt => opt.MapFrom(p => p.DiscountInAmount))
            .ForMember(m => m.DiscountPercent, opt => opt.MapFrom(p => p.DiscountPercent))
            .ForMember(m => m.ElectronicDeviceId, opt => opt.MapFrom(p => p.ElectronicDeviceId))
            .ForMember(m => m.EOR, opt => opt.MapFrom(p => p.EOR))
            .ForMember(m => m.FooterDescription, opt => opt.MapFrom(p => p.FooterDescription))
            .ForMember(m => m.InternalInvoiceNumber, opt => opt.MapFrom(p => p.InternalInvoiceNumber))
            .ForMember(m => m.InvoiceNumber, opt => opt.MapFrom(p => p.InvoiceNumber))
            .ForMember(m => m.TotalAmount, opt => opt.MapFrom(p => p.TotalAmount))
            .ForMember(m => m.TotalPayment, opt => opt.MapFrom(p => p.TotalPayment))
            .ForMember(m => m.VATConfirmationStatus, opt => opt.MapFrom(p => p.VATConfirmationStatus))
            .ForMember(m => m.Year, opt => opt.MapFrom(p => p.Year))
            .ForMember(m => m.ZOI, opt => opt.MapFrom(p => p.ZOI))
            .ForMember(m => m.Copies, opt => opt.MapFrom(p => p.PrintCopies.Count))
            .ForMember(m => m.Items, opt => opt.MapFrom(p => p.Items))
            .ForMember(m => m.Payments, opt => opt.MapFrom(p => p.Payments))
            .ForMember(m => m.HasLoyalityCard, opt => opt.MapFrom(p => p.HasLoyalityCard))
            .ForMember(m => m.HasLoyalityCalculationSucceeded, opt => opt.MapFrom(p => p.HasLoyalityCalculationSucceeded))
            .ForMember(m => m.LoyalityStartingBalance, opt => opt.MapFrom(p => p.LoyalityStartingBalance))
            .ForMember(m => m.LoyalityNewBalance, opt => opt.MapFrom(p => p.LoyalityNewBalance))
            .AfterMap((source, dest) => dest.Customer.Id = source.CustomerId)
            .AfterMap((source, dest) => dest.Customer.VAT = source.CustomerVAT)
            .AfterMap((source, dest) => dest.Customer.Name = source.CustomerName)
            .AfterMap((source, dest) => dest.Customer.Post = source.CustomerPost)
            .AfterMap((source, dest) => dest.Customer.Address = (source.CustomerAddress + ' ' + source.CustomerStreetNumber).Trim())
            .AfterMap((source, dest) => dest.Customer.VATLiability = source.CustomerVATLiability)
            .AfterMap((source, dest) => dest.Customer.City = source.CustomerCity);

        // Only these four members are named; the other item members rely on AutoMapper's same-name
        // matching, and ReverseMap allows mapping a report item back to a DTO.
        CreateMap<InvoiceItemDto, ReportInvoiceItem>()
            .ForMember(m => m.Name2, opt => opt.MapFrom(p => p.Name2))
            .ForMember(m => m.Description, opt => opt.MapFrom(p => p.Description))
            .ForMember(m => m.BasePrice, opt => opt.MapFrom(p => p.BasePrice))
            .ForMember(m => m.BasePriceWithoutVAT, opt => opt.MapFrom(p => p.BasePriceWithoutVAT))
            .ReverseMap();

        CreateMap<InvoiceTaxDto, ReportDocumentTax>().ReverseMap();
        // Invoice payments and gift-card payments both map onto the same report payment type.
        CreateMap<InvoicePaymentDto, ReportInvoicePayments>().ReverseMap();
        CreateMap<GiftCardPaymentDto, ReportInvoicePayments>().ReverseMap();
        CreateMap<CompanyInfoDto, ReportCompany>().ReverseMap();
    }
}
