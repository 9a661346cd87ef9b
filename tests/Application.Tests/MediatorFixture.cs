using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Features.Parameter.Queries;

namespace Application.Tests;

/// <summary>
/// MediatR registered over the 010 assembly as the program does; each test adds its fakes.
/// </summary>
internal static class Mediator
{
    public static IMediator Create(Action<IServiceCollection> addFakes)
    {
        var services = new ServiceCollection();
        services.AddMediatR(cfg => cfg.RegisterServicesFromAssembly(typeof(GetParameterQuery).Assembly));
        addFakes(services);
        return services.BuildServiceProvider().GetRequiredService<IMediator>();
    }
}
