/*
 * Converts a LoyalityCard message into the client's LoyalityCardDto. Members whose names differ
 * are renamed, and the expiration date is adjusted to local time.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.gRPC.Protos;

namespace miteRen.Presentation.Client.Mapping;

public class LoyalityCardProfile: Profile
{
    public LoyalityCardProfile()
    {
        CreateMap<LoyalityCard, LoyalityCardDto>()
            .ForMember(m => m.AcquiredBenefitAmount, opt =>
            {
                opt.MapFrom(p => p.AcquiredBenefitAmount);
            })
            .ForMember(m => m.BalanceAmount, opt =>
            {
                // The message's Amount becomes the DTO's BalanceAmount.
                opt.MapFrom(p => p.Amount);
            })
            .ForMember(m => m.AvailableAmount, opt =>
            {
                opt.MapFrom(p => p.AvailableAmount);
            })
            .ForMember(m => m.CardNumber, opt =>
            {
                // CardId becomes CardNumber.
                opt.MapFrom(p => p.CardId);
            })
            .ForMember(m => m.ExpirationDate, opt =>
            {
                // ToDateTime yields a UTC DateTime from the message timestamp, and ToLocalTime
                // then shifts it to the client machine's time zone, so the DTO holds local time.
                opt.MapFrom(p => p.ExpirationDate.ToDateTime().ToLocalTime());
            })
            .ForMember(m => m.PointsAmount, opt =>
            {
                opt.MapFrom(p => p.PointsAmount);
            })
            .ForMember(m => m.UsedAmount, opt =>
            {
                opt.MapFrom(p => p.UsedAmount);
            })
            .ForMember(m => m.CustomerId, opt =>
            {
                opt.MapFrom(p => p.CustomerId);
            });
    }
}
