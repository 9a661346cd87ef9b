/*
 * Streams batch numbers from the remote server over a gRPC server-streaming call. The query is
 * mapped to a request message with AutoMapper, and each reply in the stream is mapped back to a
 * BatchDto that is yielded as soon as it arrives.
 */
using AutoMapper;

using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.Batch.Queries;
using miteRen.Core.Application.Client.Features.Batch.Services;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;

using System.Collections.Generic;
using System.Runtime.CompilerServices;

using static miteRen.gRPC.Protos.BatchNumbersRpc;

using BaseRpcClient = miteRen.Core.Application.Client.Features.RPC.BaseRpcClient<miteRen.gRPC.Protos.BatchNumbersRpc.BatchNumbersRpcClient>;

namespace miteRen.Infrastructure.Client.Services
{
    public class RemoteBatchNumberService(IMapper mapper, GrpcChannelProvider channelProvider, IVersionService versionService) : BaseRpcClient(channelProvider, versionService), IRemoteBatchNumberService
    {
        public IMapper Mapper { get; } = mapper;

        public async IAsyncEnumerable<BatchDto> GetBatchNumbers(GetRemoteBatchNumbersQuery query, [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var request = PrepareClient(query);
            var message = Mapper.Map<BatchNumbersRequest>(query);
            // The using declaration disposes the call when enumeration finishes or the consumer
            // stops early.
            using var call = request.GetBatchNumbers(message,
                cancellationToken: cancellationToken);

            // The loop ends when the server closes the stream. The token is passed to MoveNext so
            // that cancelling the consumer's await foreach also stops the read.
            while (await call.ResponseStream.MoveNext(cancellationToken))
            {
                var response = call.ResponseStream.Current;
                var dtoItem = Mapper.Map<BatchDto>(response);
                yield return dtoItem;
            }
        }
    }
}
