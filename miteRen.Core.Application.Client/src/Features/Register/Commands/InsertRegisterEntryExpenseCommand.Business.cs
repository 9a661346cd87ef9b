/*
 * Command carrying one RegisterEntryDto, which defaults to a new instance, and a handler that
 * resolves IRegisterService in a fresh scope and passes the whole command to InsertExpense. The
 * service's boolean is returned as the success value, and any exception becomes a failure with its
 * message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Register.Services;

namespace miteRen.Core.Application.Client.Features.Register.Commands;

public class InsertRegisterEntryExpenseCommand : IRequest<Result<bool>>
{
    public RegisterEntryDto Entry { get; set; } = new();
}

public class InsertRegistertEntryExpenseCommandHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<InsertRegisterEntryExpenseCommand, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(InsertRegisterEntryExpenseCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IRegisterService>();
                // A false from the service still produces a successful Result; only an exception
                // yields a failed one.
                bool sync = await service.InsertExpense(command, cancellationToken);
                return await Result<bool>.SuccessAsync(sync);
            }
        }
        catch (Exception ex)
        {
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
