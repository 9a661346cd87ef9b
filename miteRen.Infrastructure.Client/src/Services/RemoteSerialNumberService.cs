/*
 * Streams serial numbers from a remote gRPC service. The query is mapped with AutoMapper to a
 * SerialNumbersRequest and sent on the client that PrepareClient returns for it. Each reply is
 * mapped to a SerialNumberDto and yielded as it arrives, so nothing is collected in memory.
 */
using AutoMapper;

using Grpc.Core;

using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.SerialNumber.Queries;
using miteRen.Core.Application.Client.Features.SerialNumber.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;

using System.Runtime.CompilerServices;

using static miteRen.gRPC.Protos.SerialNumbersRpc;

namespace miteRen.Infrastructure.Client.Services;

public class RemoteSerialNumberService : BaseRpcClient<SerialNumbersRpcClient>, IRemoteSerialNumberService
{
    #region ** constructors..

    public RemoteSerialNumberService(IMapper mapper,
        GrpcChannelProvider channelProvider,
        IVersionService versionService)
        : base(channelProvider, versionService)
    {
        Mapper = mapper;
    }

    #endregion

    #region ** properties..

    public IMapper Mapper { get; }

    #endregion

    /// <summary>
    /// [EnumeratorCancellation] lets a token passed through WithCancellation on the enumerable
    /// reach this method and the call.
    /// </summary>
    public async IAsyncEnumerable<SerialNumberDto> GetSerialNumbers(GetRemoteSerialNumbersQuery query, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var client = PrepareClient(query);
        var request = Mapper.Map<SerialNumbersRequest>(query);

        // The using disposes the streaming call when the loop ends or the caller stops enumerating
        // early.
        using var stream = client.GetSerialNumbers(request, cancellationToken: cancellationToken);
        // MoveNext returns false once the server completes the stream, which ends the sequence.
        while (await stream.ResponseStream.MoveNext())
        {
            var item = stream.ResponseStream.Current;
            yield return Mapper.Map<SerialNumberDto>(item);
        }
    }
}
