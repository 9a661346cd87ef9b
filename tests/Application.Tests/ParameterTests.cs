using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Services;

namespace Application.Tests;

public class ParameterTests
{
    private sealed class InMemoryParameterService : IParameterService
    {
        public readonly Dictionary<string, ParameterDto> Store = [];
        public Exception? Fault;

        public Task<ParameterDto> GetParameterAsync(GetParameterQuery query, CancellationToken cancellationToken = default)
            => Fault != null ? throw Fault : Task.FromResult(Store.GetValueOrDefault(query.Name)!);
        public Task<List<ParameterDto>?> GetParametersAsync(GetParametersQuery query, CancellationToken cancellationToken = default)
            => Task.FromResult<List<ParameterDto>?>([.. Store.Values]);
        public ParameterDto GetParameter(GetParameterQuery query, CancellationToken cancellationToken = default) => Store[query.Name];
        public Task<bool> SaveParameter(SaveParameterCommand query, CancellationToken cancellationToken = default)
        {
            if (Fault != null) throw Fault;
            Store[query.Parameter.Name] = query.Parameter;
            return Task.FromResult(true);
        }
        public Task<bool> RefreshServerParameters(CancellationToken cancellationToken = default) => Task.FromResult(true);
        public Task<bool> SetFURSNumberStatusParameter(CancellationToken cancellationToken = default) => Task.FromResult(true);
        public Task<bool> SaveViewParameter(SaveViewParameterCommand command, CancellationToken cancellationToken = default) => Task.FromResult(true);
    }

    [Fact]
    public async Task Saved_parameter_is_read_back_and_missing_one_is_success_with_no_data()
    {
        var store = new InMemoryParameterService();
        var mediator = Mediator.Create(s => s.AddScoped<IParameterService>(_ => store));

        Assert.True(await mediator.Send(new SaveParameterCommand { Parameter = new ParameterDto { Name = "Theme", Value = "dark" } }));

        var read = await mediator.Send(new GetParameterQuery { Name = "Theme" });
        Assert.True(read.Succeeded);
        Assert.Equal("dark", read.Data.Value);

        var missing = await mediator.Send(new GetParameterQuery { Name = "Nope" });
        Assert.True(missing.Succeeded);
        Assert.Null(missing.Data);
    }

    [Fact]
    public async Task Store_fault_is_a_failed_result_on_read_but_reaches_the_caller_on_save()
    {
        var store = new InMemoryParameterService { Fault = new InvalidOperationException("db locked") };
        var mediator = Mediator.Create(s => s.AddScoped<IParameterService>(_ => store));

        var read = await mediator.Send(new GetParameterQuery { Name = "Theme" });
        Assert.False(read.Succeeded);
        Assert.Equal("db locked", Assert.Single(read.Errors).Error);

        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            mediator.Send(new SaveParameterCommand { Parameter = new ParameterDto { Name = "Theme" } }));
    }
}
