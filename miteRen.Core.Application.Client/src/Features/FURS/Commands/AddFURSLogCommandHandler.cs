/*
 * Handles AddFURSLogCommand by resolving IFURSLogService in a fresh DI scope and passing the
 * command to AddFURSLog. The bool the service returns is wrapped as a success Result<bool>, so a
 * false result still counts as success. Only an exception produces a failure, which carries the
 * exception message.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.FURS.Services;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.FURS.Commands
{
    public class AddFURSLogCommandHandler : IRequestHandler<AddFURSLogCommand, Result<bool>>
    {
        public AddFURSLogCommandHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<bool>> Handle(AddFURSLogCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IFURSLogService>();

                // The inner await finishes first, so a service exception is caught below before
                // any Result is built.
                return await Result<bool>.SuccessAsync(await service.AddFURSLog(command, cancellationToken));
            }
            catch (Exception ex)
            {
                return await Result<bool>.FailureAsync(ex.Message);
            }
        }
    }
}
