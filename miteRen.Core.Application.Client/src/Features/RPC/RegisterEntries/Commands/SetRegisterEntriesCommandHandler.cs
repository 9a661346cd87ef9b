/*
 * Resolves the register remote service from a new DI scope and returns its SetRegisterEntries
 * stream wrapped in a successful Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.RegisterEntries.Commands;

public class SetRegisterEntriesCommandHandler : IRequestHandler<SetRegisterEntriesCommand, Result<IAsyncEnumerable<RegisterEntryDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public SetRegisterEntriesCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    public async Task<Result<IAsyncEnumerable<RegisterEntryDto>>> Handle(SetRegisterEntriesCommand request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IRegisterRemoteService>();
        // The stream is handed back unenumerated, so this Result succeeds before any processed
        // entry has been read by the caller.
        var result = service.SetRegisterEntries(request, cancellationToken);
        return await Result<IAsyncEnumerable<RegisterEntryDto>>.SuccessAsync(result);
    }
}
