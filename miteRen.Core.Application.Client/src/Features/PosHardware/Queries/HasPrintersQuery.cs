/*
 * Four MediatR queries ask the printer configuration service yes/no questions: whether any
 * printers exist, whether there is a printer, whether there is a valid one, and whether there is
 * an invalid one. Each handler creates its own DI scope from the injected scope factory and
 * resolves IPosHardwareConfigurationService inside it. The scope is disposed when Handle returns.
 * Every handler swallows any exception and answers false, so a caller cannot tell a failure from a
 * genuine negative answer.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries;

public class HasPrintersQuery : IRequest<bool>
{
}

public class HasPrintersQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<HasPrintersQuery, bool>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<bool> Handle(HasPrintersQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The using declaration keeps the scope, and any scoped dependencies of the service,
            // alive until the awaited call below has completed.
            using var scope = ServiceScopeFactory.CreateScope();

            var echoService = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
            var items = await echoService.GetPrinters();
            // Any() only checks for at least one element, so an empty list gives false, the same
            // answer as a thrown exception.
            return items.Any();
        }
        catch
        {
            return false;
        }
    }
}

public class HasPrinterQuery : IRequest<bool>
{
}

public class HasPrinterQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<HasPrinterQuery, bool>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<bool> Handle(HasPrinterQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var echoService = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
            return await echoService.HasPrinter();
        }
        catch
        {
            return false;
        }
    }
}

public class HasValidPrinterQuery : IRequest<bool>
{
}

public class HasValidPrinterQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<HasValidPrinterQuery, bool>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<bool> Handle(HasValidPrinterQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var echoService = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
            return await echoService.HasValidPrinter();
        }
        catch
        {
            return false;
        }
    }
}

public class HasInvalidPrinterQuery : IRequest<bool>
{
}

public class HasInvalidPrinterQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<HasInvalidPrinterQuery, bool>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<bool> Handle(HasInvalidPrinterQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var echoService = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
            // A false result here can mean either that no invalid printer exists or that asking
            // failed.
            return await echoService.HasInvalidPrinter();
        }
        catch
        {
            return false;
        }
    }
}
