/*
 * Forwards an optional ItemCopyDocumentType to
 * IPosDeviceConfigurationService.SetItemCopyDocumentType, resolved from a fresh DI scope per
 * request. The boolean reply is wrapped as a successful Result, and exceptions become failed
 * Results that carry only the message.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;

public class SetItemCopyDocumentTypeCommand : IRequest<Result<bool>>
{
  /// <summary>
  /// Nullable and unset by default. A null value reaches the service unchanged, since the handler
  /// does no checking.
  /// </summary>
  public ItemCopyDocumentType? DocumentType { get; set; }
}

public class SetItemCopyDocumentTypeCommandHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<SetItemCopyDocumentTypeCommand, Result<bool>>
{
  public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

  public async Task<Result<bool>> Handle(SetItemCopyDocumentTypeCommand request, CancellationToken cancellationToken)
  {
    try
    {
      using IServiceScope scope = ServiceScopeFactory.CreateScope();
      IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

      bool isOk = await service.SetItemCopyDocumentType(request, cancellationToken);

      return await Result<bool>.SuccessAsync(isOk);
    }
    catch (Exception ex)
    {
      return await Result<bool>.FailureAsync(ex.Message);
    }
  }
}
