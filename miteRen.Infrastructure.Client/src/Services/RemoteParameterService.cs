/*
 * Sends parameter commands to the remote server through unary gRPC calls on the client that
 * PrepareClient returns. Each method builds a request message from its command, awaits the reply
 * and returns its Status flag. Refresh also maps each returned parameter to a ParameterDto. View
 * parameters are copied into the message by hand instead of being mapped.
 */
using AutoMapper;

using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.Parameters.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;

using System.Collections.Generic;

using static miteRen.gRPC.Protos.ColumnsRpc;
using static miteRen.gRPC.Protos.ParametersRpc;

using BaseRpcClient = miteRen.Core.Application.Client.Features.RPC.BaseRpcClient<miteRen.gRPC.Protos.ParametersRpc.ParametersRpcClient>;

namespace miteRen.Infrastructure.Client.Services
{
    public class RemoteParameterService(IMapper mapper, GrpcChannelProvider channelProvider, IVersionService versionService)
        : BaseRpcClient(channelProvider, versionService), IRemoteParameterService
    {
        public IMapper Mapper { get; } = mapper;

        public async Task<bool> SaveParameter(SaveParameterCommand command, CancellationToken cancellationToken = default)
        {
            var request = PrepareClient(command);
            var message = Mapper.Map<ParameterRequest>(command);
            var results = await request.SaveParameterAsync(message, cancellationToken: cancellationToken);
            return results.Status;
        }

        public async Task<(bool success, List<ParameterDto>? parameters)> RefreshServerParameters(RefreshParametersCommand command, CancellationToken cancellationToken = default)
        {
            var request = PrepareClient(command);
            var message = Mapper.Map<RefreshParametersRequest>(command);

            var response = await request.RefreshParametersAsync(message,
                            cancellationToken: cancellationToken);

            // The list is created before any check of Status, so it is returned even when Status
            // is false. It is empty when the reply carries no parameters, and the nullable tuple
            // element is never null here.
            var result = new List<ParameterDto>();
            foreach (var item in response.Param)
            {
                result.Add(Mapper.Map<ParameterDto>(item));
            }
            return (response.Status, result);
        }

        public async Task<bool> SaveViewParameter(SaveViewParameterCommand command, CancellationToken cancellationToken = default)
        {
            var request = PrepareClient(command);

            // Every Parameter field is read with ?., so a null Parameter leaves those fields null
            // and ViewMode falls back to 0. SaveMode still comes from the command itself.
            var message = new ViewParameterRequest()
            {
                BuisnessPremiseId = command.Parameter?.BuisnessPremiseId,
                CompanyId = command.Parameter?.BackendCompanyId,
                ElectronicDeviceId = command.Parameter?.ElectronicDeviceId,
                Id = command.Parameter?.Id,
                Name = command.Parameter?.Name,
                SaveMode = command.Mode,
                UserId = command.Parameter?.UserId,
                Value = command.Parameter?.Value,
                ViewMode = (int)(command.Parameter?.ViewMode ?? 0),
            };

            var results = await request.SaveViewParameterAsync(message,
                cancellationToken: cancellationToken);

            // Only the reply's Status flag reaches the caller; any other content in the reply is
            // dropped.
            return results.Status;
        }
    }
}
