using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using miteRen.CodeTableMigrations;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Services;

namespace Infrastructure.Tests;

public class TextServiceTests
{
    [Fact]
    public async Task SynchronizedTexts_LoadThroughTheProgramsMapper()
    {
        using var db = new TestDatabase();
        var codeTableOptions = new DbContextOptionsBuilder<CodeTableDbContext>()
            .UseSqlite($"Data Source={db.Paths.GetCodeTableDbFilePath()};Pooling=false")
            .Options;
        await using (var codeTable = new CodeTableDbContext(codeTableOptions))
        {
            await codeTable.Database.EnsureCreatedAsync();
            codeTable.Texts!.Add(new Text { Id = "T1", Title = "Footer", Content = "Thank you" });
            await codeTable.SaveChangesAsync();
        }
        await new MainDbMigrator(db.Factory).Migrate();
        // As 008 ServiceExtensions.AddAutoMapperConfigurations registers the client infrastructure's maps.
        await using var services = new ServiceCollection().AddAutoMapper(cfg => cfg.AddMaps("miteRen.Infrastructure.Client")).BuildServiceProvider();

        var texts = new TextService(db.Factory, services.GetRequiredService<IMapper>()).GetItems(new GetTextsQuery()).ToList();

        var text = Assert.Single(texts);
        Assert.Equal(("T1", "Footer", "Thank you"), (text.Id, text.Title, text.Content));
    }
}
