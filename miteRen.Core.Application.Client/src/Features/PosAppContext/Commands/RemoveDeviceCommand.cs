using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosAppContext.Commands;

/// <summary>
/// Represents a command to remove device registration
/// Implements <see cref="IRequest{Result}"/>.
/// </summary>
public class RemoveRegistrationCommand : IRequest<Result>

{
    /// <summary>
    /// Gets or sets the CompanyID (Identifier element: CompanyID).
    /// </summary>
    public string CompanyID { get; set; } = string.Empty;
    /// <summary>
    /// Gets or sets the Business Premise ID (Identifier element: BusinessPremiseID).
    /// </summary>
    public string BusinessPremiseID { get; set; } = string.Empty;
    /// <summary>
    /// Gets or sets the Electronic Device ID (Identifier element: ElectronicDeviceID).
    /// </summary>
    public string ElectronicDeviceID { get; set; } = string.Empty;
}

/// <summary>
/// Handles <see cref="RemoveRegistrationCommand"/> by executing command using dependency injection and service scopes.
/// </summary>
/// <remarks>
/// This handler manages the creation of a new service scope for each invocation, ensuring proper disposal of scoped services.
/// It retrieves required services from the service provider, deletes the device configuration, and returns a result indicating success or failure.
/// </remarks>
public class RemoveRegistrationCommandHandler : IRequestHandler<RemoveRegistrationCommand, Result>
{
    /// <summary>
    /// Takes a scope factory rather than the service itself, so that each removal gets its own
    /// scoped configuration service.
    /// </summary>
    public RemoveRegistrationCommandHandler(IServiceScopeFactory serviceScopeFactory)
            => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }


    /// <summary>
    /// Handles the execution of <see cref="RemoveRegistrationCommand"/>.
    /// </summary>
    /// <param name="request">The command containing request parameters.</param>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> for task cancellation.</param>
    /// <returns>
    /// A <see cref="Task{Result}"/> representing the asynchronous operation. 
    /// The <see cref="Result"/> contains the outcome of the operation
    /// </returns>
    public async Task<Result> Handle(RemoveRegistrationCommand request, CancellationToken cancellationToken)
    {
        // Exceptions are turned into a failed result carrying only the exception message.
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

            // The whole command, with its company, premise and device identifiers, is passed to
            // the service. The handler itself does not check whether those values are empty.
            var res = await service.DeleteDeviceConfig(request, cancellationToken);

            // The service reports success only as a bool, so a false value maps to a fixed failure
            // message with no further detail.
            if (res)
            {
                return await Result.SuccessAsync();
            }

            return await Result.FailureAsync("Failed deleting device!");
        }
        catch (Exception ex)
        {
            return await Result<InvoiceDto>.FailureAsync(ex.Message);
        }
    }
}
