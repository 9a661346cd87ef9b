using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class TextProfile : Profile
    {
        public TextProfile()
        {
            // Texts are only read out of the code table; no mapping back exists.
            CreateMap<Text, TextDto>();
        }
    }
}
