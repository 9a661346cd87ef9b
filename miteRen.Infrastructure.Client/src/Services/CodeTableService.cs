/*
 * Acts as a gRPC client for the code table service, built on the shared RPC client base that
 * receives the channel provider and version service. GetFile forwards a mapped query to a
 * server-streaming call and turns each response message into a CodeTableDto as it arrives.
 * CancelSynchronization sends a transaction id and converts the reply into a Result.
 */
using AutoMapper;
using Google.Protobuf;
using Grpc.Core;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.Commands;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.DTOs;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;
using FileChunk = miteRen.Core.Application.Client.Features.RPC.CodeTable.DTOs.FileChunk;
using System.Runtime.CompilerServices;

namespace miteRen.Infrastructure.Client.Services;

public class CodeTableService(IMapper mapper,
        GrpcChannelProvider channelProvider,
        IVersionService versionService) : BaseRpcClient<CodeTable.CodeTableClient>(channelProvider, versionService), ICodeTableService
{
    public IMapper Mapper { get; } = mapper;

    /// <summary>
    /// An async iterator, so the call starts only when enumeration begins; EnumeratorCancellation
    /// lets a token passed through WithCancellation reach the stream as well.
    /// </summary>
    public async IAsyncEnumerable<CodeTableDto> GetFile(GetCodeTableQuery query,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        CodeTable.CodeTableClient client = PrepareClient(query);

        // The call is disposed when the enumeration ends, also when the caller stops early.
        using AsyncServerStreamingCall<GetFileResponse> streamReader = client.GetFile(Mapper.Map<GetFileRequest>(query), cancellationToken: cancellationToken);
        await foreach (GetFileResponse file in streamReader.ResponseStream.ReadAllAsync(cancellationToken))
        {
            yield return new()
            {
                Data = file.Data != null
                    ? new FileChunk
                    {
                        Buffer = file.Data.Buffer.ToByteArray(),
                        Size = file.Data.Size
                    }
                    : new FileChunk(),
                EOF = file.Eof,
                ErrorMessage = file.ErrorMessage,
                FatalError = file.FatalError,
                SerializedErrors = file.SerializedErrors
            };
        }
    }

    public async Task<Result> CancelSynchronization(CancelCodeTableSyncCommand command, CancellationToken cancellationToken = default)
    {
        CodeTable.CodeTableClient client = PrepareClient(command);
        CancelTransactionRequest request = new()
        {
            TransactionId = command.TransactionId
        };
        // Only the Success flag decides the outcome; gRPC status errors surface as exceptions
        // instead.
        if ((await client.CancelTransactionAsync(request, cancellationToken: cancellationToken)).Success)
        {
            return Result.Success();
        }

        return Result.Failure("Could not cancel synchronization!");
    }
}
