/*
 * Fetches the server's time through IPosDeviceConfigurationService.GetServerTime, using a command
 * whose only content comes from AuthorizedRpcBase. The service runs in a fresh DI scope for each
 * request. Its nullable answer is flattened to a DateTime inside a Result, and any exception
 * becomes a failed Result with the message.
 */
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries
{
    public class GetServerTimeQuery : AuthorizedRpcBase, IRequest<Result<DateTime>>
    {
    }

    public class GetServerTimeQueryHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetServerTimeQuery, Result<DateTime>>
  {
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<DateTime>> Handle(GetServerTimeQuery request, CancellationToken cancellationToken)
    {
      try
      {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

        DateTime? date = await service.GetServerTime(request, cancellationToken);

        // A null answer becomes default(DateTime), that is DateTime.MinValue. It is still reported
        // as success, so callers cannot tell it apart from a real value by the Result alone.
        return await Result<DateTime>.SuccessAsync(date.GetValueOrDefault());
      }
      catch (Exception ex)
      {
        return await Result<DateTime>.FailureAsync(ex.Message);
      }
    }
  }
}
