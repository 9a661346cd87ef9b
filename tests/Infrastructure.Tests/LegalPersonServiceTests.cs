/*
 * Checks that the legal person service falls back to the code table database when the back end
 * throws. Two customers are seeded whose tax numbers differ only by a trailing digit. The service
 * is built on a mediator proxy that fails on every request.
 */
using System.Reflection;
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using miteRen.CodeTableMigrations;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Mapping;
using miteRen.Infrastructure.Client.Services;
using miteRen.Infrastructure.Client.Services.LegalPerson;
using miteRen.Logger.Interfaces;

namespace Infrastructure.Tests;

public class LegalPersonServiceTests
{
    /// <summary>A back end that cannot be reached: every request throws.</summary>
    public class Offline : DispatchProxy
    {
        /// <summary>
        /// Every mediator method ends up here, so any request the service sends throws at once.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
            => throw new HttpRequestException("back end unreachable");
    }

    [Fact]
    public async Task SavedCustomerIsFoundLocallyByExactTaxNumberWhenTheBackEndIsUnreachable()
    {
        using var db = new TestDatabase();
        var options = new DbContextOptionsBuilder<CodeTableDbContext>()
            .UseSqlite($"Data Source={db.Paths.GetCodeTableDbFilePath()};Pooling=false").Options;
        await using (var codeTable = new CodeTableDbContext(options))
        {
            await codeTable.Database.EnsureCreatedAsync();
            // SI12345678 is a prefix of SI123456789, so a lookup that matched by prefix would
            // return both rows.
            codeTable.LegalPersons!.AddRange(
                new LegalPerson { Id = "C1", Name = "Alpha d.o.o.", VatNumber = "SI12345678", VATLiability = VATLiability.Yes },
                new LegalPerson { Id = "C2", Name = "Beta d.o.o.", VatNumber = "SI123456789" });
            await codeTable.SaveChangesAsync();
        }
        await new MainDbMigrator(db.Factory).Migrate();

        var mapper = new MapperConfiguration(c => c.AddProfile<LegalPersonsProfile>()).CreateMapper();
        var service = new LegalPersonService(db.Factory, mapper, DispatchProxy.Create<IMediator, Offline>(),
            Empty.Of<ILogger>());

        var found = new List<miteRen.Common.DTOs.LegalPersonSearchDto>();
        // The lookup is an async stream; all its results are collected before asserting.
        await foreach (var person in service.GetLegalPersonByVAT(new GetLegalPersonByVATQuery { VAT = "SI12345678" }))
        {
            found.Add(person);
        }

        var alpha = Assert.Single(found);
        Assert.Equal("C1", alpha.Id);
        // The found row is marked as coming from the local database, and lookup by id also works
        // with the back end down.
        Assert.Equal(LegalPersonResponse.LocalDB, alpha.ResponseType);
        Assert.Equal("Beta d.o.o.", (await service.GetLegalPersonById(new GetLegalPersonByIdQuery { Id = "C2" })).Name);
    }
}
