/*
 * Looks up one loyalty card through a gRPC client prepared from the query, copies the card and
 * customer ids into the request, and maps the reply to a DTO; any exception along the way yields
 * null instead of propagating.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Grpc.Core;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.gRPC.Client;
using miteRen.Core.Application.Client.Features.LoyalityCards.Queries;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Protos;
using miteRen.gRPC.Protos.LoyalityCardRpc;

namespace miteRen.Infrastructure.Client.Services;
/// <summary>
/// Looks up loyalty cards from the back office over gRPC.
/// </summary>
public class LoyalityCardService(GrpcChannelProvider channelProvider, IVersionService versionService, IMapper mapper)
    : BaseRpcClient<LoyalityCardRpc.LoyalityCardRpcClient>(channelProvider, versionService), ILoyalityCardService
{
    private readonly IMapper Mapper = mapper;

    public async Task<LoyalityCardDto?> GetLoyalityCard(GetLoyalityCardQuery query, CancellationToken cancellationToken = default)
    {
        try
        {
            // PrepareClient runs inside the try, so a failure to build the client also ends in
            // null.
            var client = PrepareClient(query);
            GetLoyalityCardRequest cardRequest = new()
            {
                CardId = query.CardId,
                CustomerId = query.CustomerId,
            };
            // Cancellation through the token surfaces as an exception here, so a cancelled lookup
            // also returns null rather than throwing.
            var res = await client.GetLoyalityCardAsync(cardRequest, cancellationToken: cancellationToken);
            return Mapper.Map<LoyalityCardDto>(res);
        }
        catch (Exception)
        {
            // Callers get the same null whether client setup, the call or the mapping threw.
            return null;
        }
    }
}
