/*
 * Registers one-way AutoMapper maps from payment method type and payment card entities to their
 * DTOs, matching members by name.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping;

public class PaymentMethodProfile : Profile
{
    public PaymentMethodProfile()
    {
        CreateMap<PaymentMethodType, PaymentMethodTypeDto>();
        CreateMap<PaymentCards, PaymentMethodDto>();
    }
}
