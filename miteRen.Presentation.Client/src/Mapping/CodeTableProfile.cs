/*
 * Configures AutoMapper conversions for code tables. A query becomes a gRPC file request, and the
 * gRPC response and its file chunks become application DTOs. The client EAN, EAN-config and PLU
 * entities each become their DTO.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.DTOs;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.Queries;
using miteRen.Core.Domain.Client.Entities;
using miteRen.gRPC.Protos;

namespace miteRen.Presentation.Client.Mapping
{
    public class CodeTableProfile : Profile
    {
        public CodeTableProfile()
        {
            // No member is configured, so the request is filled by AutoMapper's convention of
            // matching member names.
            CreateMap<GetCodeTableQuery, GetFileRequest>();

            CreateMap<GetFileResponse, CodeTableDto>();

            // Both namespaces declare a FileChunk, so each side is fully qualified to tell the
            // proto type from the DTO.
            CreateMap<gRPC.Protos.FileChunk, Core.Application.Client.Features.RPC.CodeTable.DTOs.FileChunk>();

            // Id and Quantity would match by name anyway. Code and CodeEAN are renamed to ItemCode
            // and EANCode.
            CreateMap<EANCode, EANCodeDto>()
                .ForMember(m => m.Id, opt => opt.MapFrom(f => f.Id))
                .ForMember(m => m.Quantity, opt => opt.MapFrom(f => f.Quantity))
                .ForMember(m => m.ItemCode, opt => opt.MapFrom(f => f.Code))
                .ForMember(m => m.EANCode, opt => opt.MapFrom(f => f.CodeEAN));

            // Every member here maps from the same-named source member.
            CreateMap<EANCodeConfig, EANCodeConfigDto>()
                .ForMember(m => m.Id, opt => opt.MapFrom(f => f.Id))
                .ForMember(m => m.Prefix, opt => opt.MapFrom(f => f.Prefix))
                .ForMember(m => m.QuantityStartIndex, opt => opt.MapFrom(f => f.QuantityStartIndex))
                .ForMember(m => m.QuantityLength, opt => opt.MapFrom(f => f.QuantityLength))
                .ForMember(m => m.ItemIdStartIndex, opt => opt.MapFrom(f => f.ItemIdStartIndex))
                .ForMember(m => m.ItemIdLength, opt => opt.MapFrom(f => f.ItemIdLength))
                .ForMember(m => m.ScaleDepartmentIdStartIndex, opt => opt.MapFrom(f => f.ScaleDepartmentIdStartIndex))
                .ForMember(m => m.ScaleDepartmentIdLength, opt => opt.MapFrom(f => f.ScaleDepartmentIdLength))
                .ForMember(m => m.Name, opt => opt.MapFrom(f => f.Name))
                .ForMember(m => m.Type, opt => opt.MapFrom(f => f.Type));

            // ItemId feeds ItemCode and the entity's EANCode becomes PLUCode. Any other members
            // map by name.
            CreateMap<PLUCode, PLUCodeDto>()
                .ForMember(m => m.ItemCode, opt => opt.MapFrom(p => p.ItemId))
                .ForMember(m => m.PLUCode, opt => opt.MapFrom(p => p.EANCode));
        }
    }
}
