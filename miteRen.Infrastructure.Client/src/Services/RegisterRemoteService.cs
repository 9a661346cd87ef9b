/*
 * Calls a remote register service over gRPC and returns register info, entries and invoices as
 * DTOs. Each method first gets a client from PrepareClient, passing its query or command, and
 * usually maps that object to the request with AutoMapper. Entries and invoices arrive as JSON
 * strings, which are deserialized with default options, and null results are skipped. Because the
 * iterator methods are lazy, no call is made until the caller starts enumerating.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;
using miteRen.Core.Application.Client.Features.RPC.Register.Queries;
using miteRen.Core.Application.Client.Features.RPC.RegisterEntries.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;

namespace miteRen.Infrastructure.Client.Services;

public class RegisterRemoteService(IMapper mapper, GrpcChannelProvider channelProvider, IVersionService versionService) : BaseRpcClient<Register.RegisterClient>(channelProvider, versionService), IRegisterRemoteService
{
	public IMapper Mapper { get; } = mapper;

	/// <summary>
	/// The query is used only by PrepareClient, and the request sent is empty. The mapped reply is
	/// returned as it is, including null.
	/// </summary>
	public async Task<RegisterInfoDto?> GetRegisterInfo(GetRegisterInfoQuery query, CancellationToken cancellationToken = default)
	{
		var client = PrepareClient(query);

		var result = await client.GetRegisterInfoAsync(new GetRegisterInfoRequest(), cancellationToken: cancellationToken);

		var mapped = Mapper.Map<RegisterInfoDto>(result);
		if (mapped is not null)
			return mapped;

		return null;
	}

	public async IAsyncEnumerable<RegisterEntryDto> GetRegisterEntries(GetRegisterEntriesQuery query, [EnumeratorCancellation] CancellationToken cancellationToken = default)
	{
		var client = PrepareClient(query);

		var request = Mapper.Map<GetRegisterEntriesRequest>(query);

		var options = new JsonSerializerOptions();
		// Disposing the call, whether enumeration ends or the caller stops early, cancels the call
		// if it is still running.
		using var streamingCall = client.GetRegisterEntries(request, cancellationToken: cancellationToken);

		while (await streamingCall.ResponseStream.MoveNext(cancellationToken))
		{
			// A payload of JSON null becomes null and is dropped. Malformed JSON throws a
			// JsonException out of the enumeration.
			var mapped = JsonSerializer.Deserialize<RegisterEntryDto>(streamingCall.ResponseStream.Current.SerializedEntry, options);
			if (mapped is not null)
				yield return mapped;
		}
	}

	public async IAsyncEnumerable<RegisterEntryDto> SetRegisterEntries(SetRegisterEntriesCommand command, [EnumeratorCancellation] CancellationToken cancellationToken = default)
	{
		var client = PrepareClient(command);

		var request = Mapper.Map<SetRegisterEntriesRequest>(command);
		var response = await client.SetRegisterEntriesAsync(request, cancellationToken: cancellationToken);
		// When Success is false, nothing is yielded and no exception is raised. The caller then
		// sees the same empty sequence as a successful call with no entries.
		if (response.Success)
		{
			foreach (var entry in response.Entries)
			{
				// Unlike the streaming methods, the whole reply has already arrived before the
				// first entry is yielded.
				RegisterEntryDto? mapped = JsonSerializer.Deserialize<RegisterEntryDto>(entry.SerializedEntry, new JsonSerializerOptions());
				if (mapped is not null)
					yield return mapped;
			}
		}
	}

	public async IAsyncEnumerable<RegisterInvoiceDto> GetRegisterEntryInvoices(GetRegisterEntryInvoicesRpcQuery query, [EnumeratorCancellation] CancellationToken cancellationToken = default)
	{
		var client = PrepareClient(query);

		var request = Mapper.Map<GetRegisterEntryInvociesRequest>(query);

		using var streamingCall = client.GetRegisterEntryInvoices(request, cancellationToken: cancellationToken);

		while (await streamingCall.ResponseStream.MoveNext(cancellationToken))
		{
			var mapped = JsonSerializer.Deserialize<RegisterInvoiceDto>(streamingCall.ResponseStream.Current.SerializedInvoice, new JsonSerializerOptions());
			if (mapped is not null)
				yield return mapped;
		}
	}
}
