/*
 * Starts the program host in a temp folder, then switches to two fresh companies in turn and sends
 * MigrateMainDatabaseCommand through the root mediator. After each switch the migration must
 * succeed. A new scope's context factory must then open a database with no invoices, which shows
 * the migration ran against the company just switched to.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Features.PosAppContext.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace Presentation.Tests;

/// <summary>A second company's database, migrated while the program runs.</summary>
[Collection(nameof(ProgramStartTests))]
public class SecondCompanyTests
{
    [Fact]
    public async Task TheMigrationOfTheImportRunsOnTheCurrentCompanysDatabase()
    {
        var (app, _) = await ProgramHost.Start.CreateWindowAsync(Directory.CreateTempSubdirectory().FullName);
        // The import service is a singleton, so it sends through the program's root mediator.
        var mediator = app.Services.GetRequiredService<IMediator>();
        // A new GUID suffix on each run gives unused company IDs, so each database starts empty.
        foreach (var company in new[] { "a", "b" }.Select(c => c + Guid.NewGuid().ToString("N")))
        {
            await app.Services.GetRequiredService<IPosAppContextManager>().SwitchContextTo(new PosDeviceConfigurationItemDto
            {
                CompanyID = company, BusinessPremiseID = "PP1", ElectronicDeviceID = "B1",
            });
            Assert.True((await mediator.Send(new MigrateMainDatabaseCommand())).Succeeded);

            using var scope = app.Services.CreateScope();
            await using var db = await scope.ServiceProvider.GetRequiredService<IPosDbContextFactory>().CreateDbContextAsync();
            Assert.Equal(0, await db.Invoices.CountAsync());
        }
    }
}
