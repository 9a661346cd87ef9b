/*
 * AutoMapper profile for register data. Entries map both ways with their DTO, while the report and
 * expense-type DTOs are only produced from entities, with members matched by name.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Register;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class RegisterProfile : Profile
    {
        public RegisterProfile()
        {
            CreateMap<RegisterEntryDto, RegisterEntry>()
                .ReverseMap();
            CreateMap<RegisterEntry, RegisterEntryReportDto>();
            CreateMap<RegisterExpenseType, RegisterExpenseTypeDto>();
        }
    }
}
