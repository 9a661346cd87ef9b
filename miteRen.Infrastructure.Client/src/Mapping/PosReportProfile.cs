/*
 * Sets up AutoMapper conversions between POS report data, document DTOs and reporting models. Gift
 * card sales, legal persons and delivery notes are reshaped member by member, while report,
 * invoice and inventory types rely on matching property names. Nested members use the other maps
 * declared here: a sale's LegalPerson goes through the customer map, and delivery note Items go
 * through the item map. Every map except the invoice one also gets a reverse map.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.DTOs.Inventory;
using miteRen.Common.Utils;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Reporting;

namespace miteRen.Infrastructure.Client.Mapping;

public class PosReportProfile : Profile
{
	public PosReportProfile()
	{
		// Built only from matching property names, in both directions.
		CreateMap<PosReportDto, PosReport>()
			.ReverseMap();
		
		// One way only: report invoice data can become an InvoiceDto, but not the other way round.
		CreateMap<ReportInvoiceData, InvoiceDto>();

		// Id comes from GuidHelper.GetUUID when the map runs, not from the sale. With no
		// LegalPerson, CustomerId becomes an empty string.
		CreateMap<GiftCardSaleDto, ReportGiftCardData>()
			.ForMember(m => m.Id, opt => opt.MapFrom(p => GuidHelper.GetUUID()))
			.ForMember(m => m.BusinessPremiseId, opt => opt.MapFrom(p => p.BusinessPremise))
			.ForMember(m => m.RegisterEntryNumber, opt => opt.MapFrom(p => p.RegisterEntryNumber))
			.ForMember(m => m.CashierId, opt => opt.MapFrom(p => p.CashierId))
			.ForMember(m => m.CashierId, opt => opt.MapFrom(p => p.CashierId))
			.ForMember(m => m.CustomerId, opt => opt.MapFrom(p => p.LegalPerson != null ? p.LegalPerson.Id : string.Empty))
			.ForMember(m => m.TotalPayment, opt => opt.MapFrom(p => p.PurchaseAmount))
			.ForMember(m => m.Customer, opt => opt.MapFrom(p => p.LegalPerson))
			.ForMember(m => m.Issuer, opt => opt.MapFrom(_ =>
				new ReportDocumentIssuer
				{
					Id = _.CashierId,
					Name = _.CashierName
				}))
			.ForMember(m => m.Items, opt => opt.MapFrom(p => new ReportDataList<ReportGiftCardItem>
			{
				new()
				{
					// Each sale becomes a one-line item list whose code is the sale's Id and whose
					// price is PurchaseAmount, the same value as TotalPayment.
					ItemCode = p.Id,
					Price = p.PurchaseAmount
				}
			}))
			.ForMember(m => m.Payments, opt => opt.MapFrom(p => p.Payments))
			.ReverseMap();

		// Renames VatNumber to VAT, FullAddress to Address and FullPostalCode to Post. The gift
		// card map uses this map for its Customer.
		CreateMap<LegalPersonDto, ReportCustomer>()
			.ForMember(m => m.Id, opt => opt.MapFrom(p => p.Id))
			.ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name))
			.ForMember(m => m.VAT, opt => opt.MapFrom(p => p.VatNumber))
			.ForMember(m => m.Address, opt => opt.MapFrom(p => p.FullAddress))
			.ForMember(m => m.Post, opt => opt.MapFrom(p => p.FullPostalCode))
			.ForMember(m => m.VATLiability, opt => opt.MapFrom(p => p.VATLiability))
			.ForMember(m => m.City, opt => opt.MapFrom(p => p.City))
			.ForMember(m => m.Country, opt => opt.MapFrom(p => p.Country))
			.ReverseMap();

		// Works purely by property names, with no custom members.
		CreateMap<InventoryWeightDto, ReportInventoryItem>()
			.ReverseMap();

		// Map DeliveryNoteDto to ReportDeliveryNoteData
		CreateMap<DeliveryNoteDto, ReportDeliveryNoteData>()
			.ForMember(m => m.InternalDeliveryNoteNumber, opt => opt.MapFrom(p => p.DeliveryNoteBackendNumber))
			.ForMember(m => m.FooterDescription, opt => opt.MapFrom(p => p.DeliveryNoteText))
			.ForMember(m => m.Items, opt => opt.MapFrom(p => p.Items))
			.ForMember(m => m.IssueDateTime, opt => opt.MapFrom(p => p.DeliveryNoteDate))
			.AfterMap((source, dest) =>
			{
				// AfterMap runs after the member maps, so this Customer, built from the note's
				// flat Customer fields, replaces any Customer mapped before it. Country is not set
				// here.
				dest.Customer = new ReportCustomer
				{
					Address = source.CustomerAddress,
					City = source.CustomerCity,
					Id = source.CustomerId,
					Name = source.CustomerName,
					Post = source.CustomerPost,
					VAT = source.CustomerVAT,
					VATLiability = source.CustomerVATLiability
				};
			})
			.ReverseMap();

		// Map DeliveryNoteItemDto to ReportDeliveryNoteItem
		CreateMap<DeliveryNoteItemDto, ReportDeliveryNoteItem>()
			.ForMember(m => m.Name2, opt => opt.MapFrom(p => p.Name2))
			.ForMember(m => m.BasePrice, opt => opt.MapFrom(p => p.BasePrice))
			.ForMember(m => m.BasePriceWithoutVAT, opt => opt.MapFrom(p => p.BasePriceWithoutVAT))
			.ForMember(m => m.TransactionType, opt => opt.MapFrom(p => p.TransactionType))
			.ForMember(m => m.OriginalVATRate, opt => opt.MapFrom(p => p.OriginalVATRate))
			.ForMember(m => m.OriginalVATRateId, opt => opt.MapFrom(p => p.OriginalVATRateId))
			.ForMember(m => m.OriginalVATAmount, opt => opt.MapFrom(p => p.OriginalVATAmount))
			.ReverseMap();
	}
}
