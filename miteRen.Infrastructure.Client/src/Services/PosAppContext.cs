/*
 * Exposes the current POS device and client id by delegating to the injected context manager, so
 * readers always see whatever device the manager last switched to. IsInitialized is a settable
 * flag stored only on this object.
 */
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Services;

public class PosAppContext : IPosAppContext
{
    public PosAppContext(IPosAppContextManager contextManager)
    {
        ContextManager = contextManager;
    }

    public PosDeviceConfigurationItemDto? CurrentPosDevice
        => ContextManager.CurrentPosDevice;

    public IPosAppContextManager ContextManager { get; }

    /// <summary>
    /// True exactly when the manager holds a device; it is reread on every access, not cached.
    /// </summary>
    public bool HasContext => CurrentPosDevice is not null;

    public bool IsInitialized { get; set; }

    public Task<string> GetClientId()
        => ContextManager.GetClientId();
}
