/*
 * Queries a business directory over gRPC by tax number, transaction account, name or registration
 * number, returning matches as a lazily consumed stream. Each method builds a client from the
 * query through the base class, maps the query to the matching proto request with AutoMapper,
 * opens a server-streaming call, and maps every streamed reply to a BusinessDirectoryDto as it
 * arrives.
 */
using AutoMapper;
using Grpc.Core;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.BusinessDirectory.Queries;
using miteRen.Core.Application.Client.Features.RPC.Vpi.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;
using System.Runtime.CompilerServices;

namespace miteRen.Infrastructure.Client.Services;

public class BusinessDirectoryClientService(IMapper mapper, GrpcChannelProvider channelProvider, IVersionService versionService)
    : BaseRpcClient<BusinessDirectoryRpc.BusinessDirectoryRpcClient>(channelProvider, versionService), IBusinessDirectoryClientService
{
    public IMapper Mapper { get; } = mapper;

    /// <summary>
    /// Nothing runs until enumeration starts, and a token passed through WithCancellation reaches
    /// cancellationToken because of EnumeratorCancellation.
    /// </summary>
    public async IAsyncEnumerable<BusinessDirectoryDto> GetPartner(GetBusinessDirectoryTaxQuery query, string? username = null, string? password = null, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        var request = Mapper.Map<TaxRequest>(query);
        // The two nulls leave headers and deadline unset, so only the token can end a slow call.
        // Disposing the call when enumeration finishes or stops early also releases the stream.
        using var call = client.GetPartnerByTaxNumber(request, null, null, cancellationToken);

        // Cancellation ends the loop with an exception from MoveNext, not a quiet end of the
        // sequence. An empty reply stream yields nothing.
        while (await call.ResponseStream.MoveNext())
        {
            yield return Mapper.Map<BusinessDirectoryDto>(call.ResponseStream.Current);
        }
    }

    /// <summary>
    /// Same flow as GetPartner, keyed by transaction account.
    /// </summary>
    public async IAsyncEnumerable<BusinessDirectoryDto> GetPartnerByTransactionAccount(GetBusinessDirectoryAccQuery query, string? username = null, string? password = null, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        var request = Mapper.Map<AccRequest>(query);
        using var call = client.GetPartnerByTransactionAccount(request, null, null, cancellationToken);

        while (await call.ResponseStream.MoveNext())
        {
            yield return Mapper.Map<BusinessDirectoryDto>(call.ResponseStream.Current);
        }
    }

    /// <summary>
    /// Same flow, keyed by name, and every match the server streams is yielded in arrival order.
    /// </summary>
    public async IAsyncEnumerable<BusinessDirectoryDto> GetPartnerByName(GetBusinessDirectoryNameQuery query, string? username = null, string? password = null, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        var request = Mapper.Map<NameRequest>(query);
        using var call = client.GetPartnerByName(request, null, null, cancellationToken);

        while (await call.ResponseStream.MoveNext())
        {
            yield return Mapper.Map<BusinessDirectoryDto>(call.ResponseStream.Current);
        }
    }

    /// <summary>
    /// Same flow, keyed by registration number.
    /// </summary>
    public async IAsyncEnumerable<BusinessDirectoryDto> GetPartnerByRegistrationNumber(GetBusinessDirectoryRegistrationNumberQuery query, string? username = null, string? password = null, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        var request = Mapper.Map<RegistrationNumberRequest>(query);
        using var call = client.GetPartnerByRegistrationNumber(request, null, null, cancellationToken);

        while (await call.ResponseStream.MoveNext())
        {
            yield return Mapper.Map<BusinessDirectoryDto>(call.ResponseStream.Current);
        }
    }
}
