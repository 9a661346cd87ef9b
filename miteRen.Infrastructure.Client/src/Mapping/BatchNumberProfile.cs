/*
 * Registers AutoMapper maps from batch and serial-number entities to their DTOs. It also chains
 * each lookup query through a remote-query type into the gRPC request message, so both steps of a
 * chain must be registered.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.Batch.Queries;
using miteRen.Core.Application.Client.Features.SerialNumber.Queries;
using miteRen.Core.Domain.Client.Entities;
using miteRen.gRPC.Protos;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class BatchNumberProfile : Profile
    {
        public BatchNumberProfile()
        {
            CreateMap<Batch, BatchDto>();
            CreateMap<SerialNumber, SerialNumberDto>();

            CreateMap<GetBatchNumbersQuery, GetRemoteBatchNumbersQuery>();

            // ItemCode is bound explicitly, while any other request members still rely on matching
            // names.
            CreateMap<GetRemoteBatchNumbersQuery, BatchNumbersRequest>()
                .ForMember(m => m.ItemCode, opt => opt.MapFrom(p => p.ItemCode));

            // The serial-number lookup takes the same two steps.
            CreateMap<GetSerialNumbersQuery, GetRemoteSerialNumbersQuery>();
            CreateMap<GetRemoteSerialNumbersQuery, SerialNumbersRequest>();
        }
    }
}
