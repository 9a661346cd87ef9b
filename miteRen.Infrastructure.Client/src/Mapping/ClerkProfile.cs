/*
 * Registers a one-way AutoMapper map from Clerk entities to ClerkDto, with members matched by
 * name.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class ClerkProfile : Profile
    {
        public ClerkProfile()
        {
            CreateMap<Clerk, ClerkDto>();
        }
    }
}
