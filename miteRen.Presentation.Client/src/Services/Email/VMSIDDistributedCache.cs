/*
 * Implements IDistributedCache on top of a single stored parameter named "VMSIDToken", reached
 * through MediatR queries and commands. Writes wrap the key and value in a VMSIDRefreshToken,
 * serialize it to JSON, encrypt it with the common key phrase and save it with SaveRemotely set.
 * Reads load that same parameter whatever key is asked for, then decrypt it and return the token
 * value as UTF-8 bytes. Refresh and Remove do nothing, and the synchronous methods block on their
 * async versions.
 */
using MediatR;
using Microsoft.Extensions.Caching.Distributed;
using miteRen.Common.Helpers;
using miteRen.Common.Models.Email;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Services;
using System.Text;
using System.Text.Json;

namespace miteRen.Presentation.Client.Services.Email;

/// <summary>
/// Holds only one entry: every key maps to the same "VMSIDToken" parameter.
/// </summary>
public class VMSIDDistributedCache : IDistributedCache
{
    private IMediator Mediator { get; set; }
    private IPosAppContext Context { get; set; }

    public VMSIDDistributedCache(IMediator mediator, IPosAppContext context)
    {
        Mediator = mediator;
        Context = context;
    }

    public byte[]? Get(string key)
    {
        // Blocks the calling thread until the async read finishes.
        return GetAsync(key).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Returns null when the parameter is missing or the query fails, and also when decryption or
    /// deserialization throws, because the catch swallows every exception.
    /// </summary>
    public async Task<byte[]?> GetAsync(string key, CancellationToken token = default)
    {
        ParameterDto? parameter = await GetParameter(token);
        if (parameter != null)
        {
            try
            {
                VMSIDRefreshToken refreshToken = JsonSerializer.Deserialize<VMSIDRefreshToken>(EncryptionHelper.DecryptText(parameter.Value, EncryptionHelper.CommonKeyPhrase()));
                // If deserialization yields null or a null Value, the exception this throws is
                // caught and null is returned.
                return Encoding.UTF8.GetBytes(refreshToken.Value!);
            }
            catch
            {
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// No-op: the stored parameter has no sliding expiry to renew.
    /// </summary>
    public void Refresh(string key)
    {
    }

    public Task RefreshAsync(string key, CancellationToken token = default)
    {
        Refresh(key);
        return Task.CompletedTask;
    }

    /// <summary>
    /// No-op, so the stored token stays in place after a remove request.
    /// </summary>
    public void Remove(string key)
    {
    }

    public Task RemoveAsync(string key, CancellationToken token = default)
    {
        Remove(key);
        return Task.CompletedTask;
    }

    public void Set(string key, byte[] value, DistributedCacheEntryOptions options)
    {
        SetAsync(key, value, options).GetAwaiter().GetResult();
    }

    /// <summary>
    /// The entry options are not applied, so no expiry is stored. An existing parameter keeps its
    /// Id and only gets a new Value.
    /// </summary>
    public async Task SetAsync(string key, byte[] value, DistributedCacheEntryOptions options, CancellationToken token = default)
    {
        string parameterValue = EncryptionHelper.EncryptText(JsonSerializer.Serialize(new VMSIDRefreshToken(key, Encoding.UTF8.GetString(value))), EncryptionHelper.CommonKeyPhrase());

        ParameterDto? parameter = await GetParameter(token);
        if (parameter != null)
        {
            parameter.Value = parameterValue;
        }
        else
        { 
            // A new parameter gets a fresh id and the current POS device's company; without a
            // device or company id this throws InvalidOperationException and nothing is saved.
            parameter = new ParameterDto() { Id = GuidHelper.GetUUID(), Name = "VMSIDToken", BackendCompanyId = Context.CurrentPosDevice?.CompanyID ?? throw new InvalidOperationException("Current company ID is not available"), Value = parameterValue };
        }

        SaveParameterCommand command = new() { Parameter = parameter, SaveRemotely = true };
        await Mediator.Send(command, token);
    }

    /// <summary>
    /// Returns null when the mediator returns null, reports failure, or succeeds with no data.
    /// </summary>
    private async Task<ParameterDto?> GetParameter(CancellationToken token = default)
    {
        GetParameterQuery parameterQuery = new() { Name = "VMSIDToken" };
        var result = await Mediator.Send(parameterQuery, token);
        if (result != null && result.Succeeded && result.Data != null)
        {
            return result.Data;
        }
        return null;
    }
}
