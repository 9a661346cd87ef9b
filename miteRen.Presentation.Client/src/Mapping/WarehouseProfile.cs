/*
 * Registers a two-way AutoMapper map between SetWarehouseUseCommand and GetWarehouseUseQuery,
 * matching members by name in both directions.
 */
using AutoMapper;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.RPC.Warehouse.Commands;

namespace miteRen.Presentation.Client.Mapping;

public class WarehouseProfile : Profile
{
    public WarehouseProfile()
    {

        CreateMap<SetWarehouseUseCommand, GetWarehouseUseQuery>()
            .ReverseMap();
    }
}
