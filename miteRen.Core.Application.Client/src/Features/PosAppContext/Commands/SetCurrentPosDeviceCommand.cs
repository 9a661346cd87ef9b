using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosAppContext.Commands;

/// <summary>
/// Represents a command to set the current POS device context.
/// Implements <see cref="IRequest{Result}"/>.
/// </summary>
public class SetCurrentPosDeviceCommand : IRequest<Result>
{
    /// <summary>
    /// Gets or sets the POS device configuration to be set as the current context.
    /// </summary>
    public PosDeviceConfigurationItemDto PosDevice { get; set; }
}

/// <summary>
/// Handles <see cref="SetCurrentPosDeviceCommand"/> by setting the current POS device context.
/// </summary>
/// <remarks>
/// This handler uses <see cref="IPosAppContextManager"/> to switch the POS application context to the specified POS device configuration.
/// </remarks>
public class SetCurrentPosDeviceCommandHandler : IRequestHandler<SetCurrentPosDeviceCommand, Result>
{
    /// <summary>
    /// Initializes a new instance of <see cref="SetCurrentPosDeviceCommandHandler"/>.
    /// </summary>
    /// <param name="contextManager">The POS application context manager.</param>
    public SetCurrentPosDeviceCommandHandler(IPosAppContextManager contextManager)
    {
        // The context manager is taken directly from the constructor, not from a new scope, so it
        // has the lifetime it was registered with.
        ContextManager = contextManager;
    }

    /// <summary>
    /// Gets the POS application context manager.
    /// </summary>
    public IPosAppContextManager ContextManager { get; }

    /// <summary>
    /// Handles the execution of <see cref="SetCurrentPosDeviceCommand"/>.
    /// </summary>
    /// <param name="request">The command containing the POS device configuration to set as the current context.</param>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> for task cancellation.</param>
    /// <returns>
    /// A <see cref="Task{TResult}"/> representing the asynchronous operation. 
    /// The result is a <see cref="Result"/> indicating the outcome.
    /// </returns>
    public async Task<Result> Handle(SetCurrentPosDeviceCommand request, CancellationToken cancellationToken)
    {
        // PosDevice is passed as it stands. A null value is left to the context manager to reject
        // or throw on.
        try
        {
            // Only a true return counts as success. A false return falls through to the generic
            // failure message below.
            var isOk = await ContextManager.SwitchContextTo(request.PosDevice);
            if (isOk)
                return await Result.SuccessAsync();
        }
        catch (Exception ex)
        {
            // An exception from the context switch is reported by its message alone.
            return await Result.FailureAsync(ex.Message);
        }

        // Reached only when the switch returned false without throwing.
        return await Result.FailureAsync($"Cannot set device context!");
    }
}
