/*
 * Shows the parameter handlers treating the same store fault in two ways. The query catches it
 * into a failed result with the exception's message, while the save command lets it propagate to
 * whoever awaits Send.
 */
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Services;

namespace Application.Tests;

public class ParameterTests
{
    [Fact]
    public async Task Store_fault_is_a_failed_result_on_read_but_reaches_the_caller_on_save()
    {
        var fault = new InvalidOperationException("db locked");
        // Both members throw when they are called rather than returning a faulted task, so each
        // handler meets the exception during the call itself.
        var mediator = Mediator.Create(s => s.AddScoped(_ => Fake<IParameterService>.With(new()
        {
            ["GetParameterAsync"] = _ => throw fault,
            ["SaveParameter"] = _ => throw fault,
        })));

        var read = await mediator.Send(new GetParameterQuery { Name = "Theme" });
        Assert.False(read.Succeeded);
        Assert.Equal("db locked", Assert.Single(read.Errors).Error);

        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            mediator.Send(new SaveParameterCommand { Parameter = new ParameterDto { Name = "Theme" } }));
    }
}
