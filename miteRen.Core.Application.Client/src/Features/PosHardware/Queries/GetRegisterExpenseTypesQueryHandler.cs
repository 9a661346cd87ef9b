/*
 * Answers the register expense types query. The handler opens a new scope and resolves the
 * register service, which returns a task from GetRegisterExpenseTypes. It reads that task's Result
 * to get the list and wraps the list as a success. If an exception is thrown, the handler returns
 * a failure result carrying the exception's message.
 */
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Register.Queries;
using miteRen.Core.Application.Client.Features.Register.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries;

public class GetRegisterExpenseTypesQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetRegisterExpenseTypesQuery, Result<List<RegisterExpenseTypeDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<List<RegisterExpenseTypeDto>>> Handle(GetRegisterExpenseTypesQuery request, CancellationToken cancellationToken)
    {

        try
        {
            // The register service lives only as long as this scope and is disposed when the block
            // ends.
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IRegisterService>();

                var data = service.GetRegisterExpenseTypes(request, cancellationToken);

                return await Result<List<RegisterExpenseTypeDto>>.SuccessAsync(data.Result);
            }
        }
        catch (Exception ex)
        {
            return await Result<List<RegisterExpenseTypeDto>>.FailureAsync(ex.Message);
        }
    }
}
