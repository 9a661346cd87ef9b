/*
 * Wraps a remote warehouse gRPC service: it lists warehouses, changes the warehouse, and asks
 * whether warehouses are in use. Each method takes a client from the base class's PrepareClient
 * for its query or command. It then sends a request and reduces the reply to a list or a boolean.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.Warehouse.Commands;
using miteRen.Core.Application.Client.Features.RPC.Warehouse.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;
using miteRen.Infrastructure.Client.Persistence.App;
using WarehouseClient = miteRen.gRPC.Protos.Warehouse.WarehouseClient;

namespace miteRen.Infrastructure.Client.Services;

public class WarehouseRemoteService : BaseRpcClient<WarehouseClient>, IWarehouseRemoteService
{
    public WarehouseRemoteService(IPosDbContextFactory dbFactory,
                                IMapper mapper,
                                MediatR.IMediator mediator,
                                GrpcChannelProvider channelProvider,
                                Common.Interfaces.IVersionService versionService)
    : base(channelProvider, versionService)
    {
        DbFactory = dbFactory;
        Mapper = mapper;
        Mediator = mediator;
    }

    #region ------- Properties -------

    public IPosDbContextFactory DbFactory { get; }

    public IMapper Mapper { get; }

    public MediatR.IMediator Mediator { get; }

    #endregion

    #region ------- Methods -------

    /// <summary>
    /// Drains the whole server stream into memory before returning, so the caller gets a complete
    /// list. An empty stream yields an empty list.
    /// </summary>
    public async Task<List<WarehouseDto>> GetWarehouses(GetWarehousesQuery query, CancellationToken cancellationToken = default)
    {
        List<WarehouseDto> warehouses = [];
        var client = PrepareClient(query);

        var request = new WarehouseListRequest
        {};

        var response = client.GetWarehouseList(request, cancellationToken: cancellationToken);

        while (await response.ResponseStream.MoveNext(cancellationToken))
        {
            var item = response.ResponseStream.Current;

            // Only Code and Name are copied from each reply; other WarehouseDto members keep their
            // defaults.
            warehouses.Add(new WarehouseDto
            {
                Code = item.Code,
                Name = item.Name,
            });
        }

        return warehouses;
    }

    public async Task<bool> ChangeWarehouse(ChangeWarehouseCommand command, CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(command);

        var request = new ChangeWarehouseRequest
        {
            WarehouseCode = command.WarehouseCode,
            WarehouseName = command.WarehouseName,
        };

        // Code and name are passed through as given. A rejected change comes back as false through
        // the reply's Succeeded flag rather than as an exception.
        var response = await client.ChangeWarehouseAsync(request, cancellationToken: cancellationToken);

        return response.Succeeded;
    }

    public async Task<bool> UsesWarehouses(GetWarehouseUseQuery query, CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);

        // The request carries no fields. The answer is the reply's Use flag.
        var request = new WarehouseUseRequest
        {};

        var response = await client.UsesWarehousesAsync(request, cancellationToken: cancellationToken);

        return response.Use;
    }

    #endregion
}
