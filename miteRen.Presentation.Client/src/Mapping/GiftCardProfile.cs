/*
 * Registers AutoMapper maps from a gift card to a sale record and from a payment method to a gift
 * card payment.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.Utils;

namespace miteRen.Presentation.Client.Mapping;

public class GiftCardProfile : Profile
{
    public GiftCardProfile()
    {
        CreateMap<GiftCardDto, GiftCardSaleDto>()
            .AfterMap((source, dest) =>
            {
                if (source.PaymentMethod != null)
                {
                    // This runs after member mapping, so the gift card's Id overrides any mapped
                    // card number.
                    dest.PaymentMethod!.CardNumber = source.Id;
                }
            });

        CreateMap<PaymentMethodDto, GiftCardPaymentDto>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => GuidHelper.GetUUID()))
            .ForMember(m => m.PaymentMethod, opt => opt.MapFrom(p => p.Id))
            .ForMember(m => m.PaymentMethodObj, opt => opt.MapFrom(p => p));
    }
}
