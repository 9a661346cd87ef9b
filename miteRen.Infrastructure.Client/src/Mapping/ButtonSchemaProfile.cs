/*
 * Configures AutoMapper conversion between button schema DTOs and entities.
 */
using AutoMapper;
using miteRen.Core.Application.Client.Features.ButtonSchema.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping;

public class ButtonSchemaProfile : Profile
{
    public ButtonSchemaProfile()
    {
        // ReverseMap adds the entity-to-DTO direction too.
        CreateMap<ButtonSchemaDto, ButtonSchema>()
            .ReverseMap();
    }
}
