/*
 * Talks to a customer display service over gRPC. One call reads the package's metadata, and
 * another streams the package bytes into a stream the caller supplies. Both get a client from
 * PrepareClient in the base class, passing in the query or command. A server that lacks the
 * metadata call is treated as having no package info. A download counts as complete only when a
 * chunk flagged Eof arrives.
 */
using global::Grpc.Core;
using miteRen.Common.DTOs.CustomerDisplay;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.CustomerDisplay;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services;

public sealed class CustomerDisplayRemoteService
    : BaseRpcClient<miteRen.gRPC.Protos.CustomerDisplay.CustomerDisplayClient>,
      ICustomerDisplayRemoteService
{
    public CustomerDisplayRemoteService(GrpcChannelProvider channelProvider, Common.Interfaces.IVersionService versionService)
        : base(channelProvider, versionService)
    {
    }

    public async Task<CustomerDisplayPackageInfoDto> GetPackageInfoAsync(
        GetCustomerDisplayPackageInfoQuery query,
        CancellationToken cancellationToken = default)
    {
        try
        {
            var client = PrepareClient(query);
            var response = await client.GetCustomerDisplayPackageInfoAsync(new CustomerDisplayPackageInfoRequest(), cancellationToken: cancellationToken);
            return new CustomerDisplayPackageInfoDto
            {
                Enabled = response.Enabled,
                Revision = response.Revision,
                Length = response.Length,
                Sha256 = response.Sha256,
                SynchronizationIntervalMinutes = response.SynchronizationIntervalMinutes
            };
        }
        catch (RpcException exception) when (exception.StatusCode == StatusCode.Unimplemented)
        {
            // Only Unimplemented is caught here, and the result is a DTO holding its own default
            // values; every other RpcException propagates.
            return new CustomerDisplayPackageInfoDto();
        }
    }

    public async Task DownloadPackageAsync(
        DownloadCustomerDisplayPackageCommand command,
        Stream destination,
        CancellationToken cancellationToken = default)
    {
        // The download does not catch Unimplemented, so every RpcException reaches the caller.
        var client = PrepareClient(command);
        using var call = client.DownloadCustomerDisplayPackage(
            new CustomerDisplayPackageRequest
            {
                Revision = command.Revision,
                ChunkSize = command.ChunkSize
            },
            cancellationToken: cancellationToken);

        // This flag separates a clean finish from a stream that ends early, for example after a
        // server or network drop.
        var eofReceived = false;
        await foreach (var chunk in call.ResponseStream.ReadAllAsync(cancellationToken))
        {
            // Chunks with no data are skipped, so the final Eof chunk can carry bytes or be empty.
            if (chunk.Data.Length > 0)
            {
                await destination.WriteAsync(chunk.Data.Memory, cancellationToken);
            }

            if (chunk.Eof)
            {
                eofReceived = true;
                // Reading stops at the first Eof chunk, even if the server sends more.
                break;
            }
        }

        if (!eofReceived)
        {
            // Bytes written before this point stay in destination, so the caller has to discard
            // the partial content.
            throw new InvalidDataException("Customer display package stream ended before EOF.");
        }
    }
}
