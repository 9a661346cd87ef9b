/*
 * Registers a two-way AutoMapper map between CashierDto and Cashier, with members matched by name.
 */
using AutoMapper;
using miteRen.Common.DTOs.Cashier;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class CashierProfile: Profile
    {
        public CashierProfile() 
        {
            CreateMap<CashierDto, Cashier>()
                .ReverseMap();
        }
    }
}
