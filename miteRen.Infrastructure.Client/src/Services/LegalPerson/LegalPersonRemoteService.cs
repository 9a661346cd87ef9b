/*
 * Exposes legal-person lookups and advance checks to the client by calling a remote gRPC service
 * and mapping each reply to local DTOs. Each operation gets a client from the base class's
 * PrepareClient using the incoming query, maps the query to a request message, makes the call, and
 * maps the reply back. Name, VAT and advance searches stream their results lazily. Single lookups
 * and advance validation return one awaited result.
 */
using Grpc.Core;
using System.Runtime.CompilerServices;
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;
using miteRen.Infrastructure.Client.Persistence.App;
using MediatR;

namespace miteRen.Infrastructure.Client.Services.LegalPerson;

/// <summary>
/// The database factory, mapper and mediator come from the primary constructor and are exposed as
/// read-only properties. The channel provider and version service go to the base RPC client.
/// </summary>
public class LegalPersonRemoteService(IPosDbContextFactory dbFactory, IMapper mapper, IMediator mediator,
    GrpcChannelProvider channelProvider, IVersionService versionService)
    : BaseRpcClient<LegalPersonsRpc.LegalPersonsRpcClient>(channelProvider, versionService), ILegalPersonRemoteService
{
    public IPosDbContextFactory DbFactory { get; } = dbFactory;
    public IMapper Mapper { get; } = mapper;
    public IMediator Mediator { get; } = mediator;

    /// <summary>
    /// Only hands the query to the private iterator, so no request is sent until the caller starts
    /// enumerating.
    /// </summary>
    public IAsyncEnumerable<LegalPersonSearchDto> GetLegalPersonByName(GetLegalPersonByNameBackendQuery query,
        CancellationToken cancellationToken = default)
        => GetBackendLegalPersonByName(query, cancellationToken);

    public IAsyncEnumerable<LegalPersonSearchDto> GetLegalPersonByVAT(GetLegalPersonByVATBackendQuery query,
        CancellationToken cancellationToken = default)
        => GetBackendLegalPersonByVAT(query, cancellationToken);
    
    /// <summary>
    /// The lazy enumerator opens the stream on first MoveNext, not when the method is called, and a
    /// caller that stops early disposes the call.
    /// </summary>
    private async IAsyncEnumerable<LegalPersonSearchDto> GetBackendLegalPersonByVAT(
        GetLegalPersonByVATBackendQuery query,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        var rq = Mapper.Map<LegalPersonsVATRequest>(query);

        // The cancellation token is given to the call, not to MoveNext, so cancelling ends the
        // server stream. The using declaration disposes the call when the loop finishes or
        // enumeration stops.
        using var response = client.SearchLegalPersonsByVAT(rq, cancellationToken: cancellationToken);

        // MoveNext returns false once the server closes the stream, and each message is mapped and
        // yielded as it arrives.
        while (await response.ResponseStream.MoveNext())
        {
            var item = response.ResponseStream.Current; //kreiraj novi DTO
            var newDto = Mapper.Map<LegalPersonSearchDto>(item);
            yield return newDto;
        }
    }
    
    /// <summary>
    /// Works like the VAT search, but maps the query to a name request instead.
    /// </summary>
    private async IAsyncEnumerable<LegalPersonSearchDto> GetBackendLegalPersonByName(
        GetLegalPersonByNameBackendQuery query, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        var rq = Mapper.Map<LegalPersonsNameRequest>(query);

        using var response = client.SearchLegalPersonsByName(rq, cancellationToken: cancellationToken);

        while (await response.ResponseStream.MoveNext())
        {
            var item = response.ResponseStream.Current; //kreiraj novi DTO
            var newDto = Mapper.Map<LegalPersonSearchDto>(item);
            yield return newDto;
        }
    }

    public async Task<LegalPersonSearchDto> GetBackendLegalPerson(GetBackendLegalPersonQuery query,
        CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        var rq = Mapper.Map<LegalPersonIdRequest>(query);
        var response = await client.GetBackendLegalPersonAsync(rq, cancellationToken: cancellationToken);
        var result = Mapper.Map<LegalPersonSearchDto>(response);
        // Set after mapping, so every single lookup is tagged as coming from the backend database,
        // whatever the mapper produced.
        result.ResponseType = LegalPersonResponse.BackendDB;
        return result;
    }
    
    public async IAsyncEnumerable<AdvanceDto> GetBackendLegalPersonAdvances(
        GetLegalPersonAdvancesBackendQuery query, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        var rq = Mapper.Map<LegalPersonAdvanceRequest>(query);
        using var response = client.GetAdvances(rq, cancellationToken: cancellationToken);

        while (await response.ResponseStream.MoveNext())
        {
            var advanceDto = response.ResponseStream.Current;
            var item = Mapper.Map<AdvanceDto>(advanceDto);
            // An empty AdvanceId becomes null, so callers only need to check for null.
            if (string.IsNullOrEmpty(item.AdvanceId))
                item.AdvanceId = null;

            // Filtering happens here on the client after mapping. When retail advances are not
            // allowed, only wholesale ones are yielded, but the skipped ones were still received.
            if (!query.AllowRetailAdvances && !item.IsWholesale)
                continue;

            yield return item;
        }
    }

    public async Task<Result> GetAdvanceValidation(GetAdvanceValidationQuery query, CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        // The request is built by hand. Each advance is then mapped and added in query order, and
        // an empty Advances list sends a request with no items.
        var rq = new AdvanceValidationRequest(){Id = query.Id, DeliveryNoteId = query.DeliveryNoteId, AllowRetailAdvances = query.AllowRetailAdvances};
        foreach (var advance in query.Advances)
        {
            rq.AdvanceItem.Add(Mapper.Map<AdvanceItem>(advance));
        }

        var response = await client.GetAdvanceValidationAsync(rq, cancellationToken: cancellationToken);

        // A valid reply gives Success. Otherwise the server's message becomes the failure text.
        if (response.Valid)
            return Result.Success();
        return Result.Failure(response.Message);
    }
}
