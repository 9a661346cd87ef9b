/*
 * Registers a one-way AutoMapper map from AccountingBookGroup entities to AccountingBookGroupDto,
 * with members matched by name.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class AccountingBookGroupProfile: Profile
    {
        public AccountingBookGroupProfile() 
        {
            CreateMap<AccountingBookGroup, AccountingBookGroupDto>();
        }
    }
}
