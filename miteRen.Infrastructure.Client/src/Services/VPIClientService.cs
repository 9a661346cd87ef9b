/*
 * Streams partner records from a gRPC service, looked up by tax number, transaction account, name
 * or registration number. All four methods follow one path: get a client from the base class using
 * the query, map the query to its protobuf request with AutoMapper, open a server-streaming call,
 * and map each reply to VPIDto as it arrives.
 */
using AutoMapper;
using miteRen.Core.Application.Client.Features.RPC.Vpi.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;
using System.Runtime.CompilerServices;
using Grpc.Core;
using miteRen.Core.Application.Client.Features.RPC;
using Microsoft.Extensions.Logging;

namespace miteRen.Infrastructure.Client.Services;

public class VPIClientService : BaseRpcClient<VpiRpc.VpiRpcClient>, IVPIClientService
{
    public IMapper Mapper { get; }

    public VPIClientService(IMapper mapper, GrpcChannelProvider channelProvider, IVersionService versionService) : base(channelProvider, versionService)
    {
        Mapper = mapper;
    }

    /// <summary>
    /// Nothing in this iterator runs until the caller starts enumerating, so errors from
    /// PrepareClient or mapping surface on the first MoveNextAsync, not on the call itself.
    /// EnumeratorCancellation lets a token supplied through WithCancellation reach this parameter.
    /// </summary>
    public async IAsyncEnumerable<VPIDto> GetPartner(
        GetVPITaxQuery query, string username = null, string password = null,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var rpcClient = PrepareClient(query);
        var request = Mapper.Map<VPITaxRequest>(query);
        // The using ties the call's lifetime to the enumeration, so breaking out early or
        // disposing the enumerator ends the streaming call.
        using var call = rpcClient.GetPartnerByTaxNumber(request, cancellationToken: cancellationToken);
        // Reads until the server completes the stream. An empty stream yields nothing, and
        // cancellation ends the read with an exception.
        await foreach (var item in call.ResponseStream.ReadAllAsync(cancellationToken: cancellationToken))
            yield return Mapper.Map<VPIDto>(item);
    }

    public async IAsyncEnumerable<VPIDto> GetPartnerByTransactionAccount(
        GetVPIAccQuery query, string username = null, string password = null,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var rpcClient = PrepareClient(query);
        var request = Mapper.Map<VPIAccRequest>(query);
        // Same pattern as the tax-number lookup, with the account request and RPC.
        using var call = rpcClient.GetPartnerByTransactionAccount(request, cancellationToken: cancellationToken);
        await foreach (var item in call.ResponseStream.ReadAllAsync(cancellationToken: cancellationToken))
            yield return Mapper.Map<VPIDto>(item);
    }

    public async IAsyncEnumerable<VPIDto> GetPartnerByName(
        GetVPINameQuery query, string username = null, string password = null,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var rpcClient = PrepareClient(query);
        var request = Mapper.Map<VPINameRequest>(query);
        // Same pattern, keyed by name.
        using var call = rpcClient.GetPartnerByName(request, cancellationToken: cancellationToken);
        await foreach (var item in call.ResponseStream.ReadAllAsync(cancellationToken: cancellationToken))
            yield return Mapper.Map<VPIDto>(item);
    }

    public async IAsyncEnumerable<VPIDto> GetPartnerByRegistrationNumber(
        GetVPIRegistrationNumberQuery query, string username = null, string password = null,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var rpcClient = PrepareClient(query);
        var request = Mapper.Map<VPIRegistrationNumberRequest>(query);
        // Same pattern, keyed by registration number.
        using var call = rpcClient.GetPartnerByRegistrationNumber(request, cancellationToken: cancellationToken);
        await foreach (var item in call.ResponseStream.ReadAllAsync(cancellationToken: cancellationToken))
            yield return Mapper.Map<VPIDto>(item);
    }
}
