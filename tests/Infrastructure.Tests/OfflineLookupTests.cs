/*
 * Checks that serial and batch number lookups still answer from the downloaded code tables when
 * the remote query fails. Each test runs once for each exception in ServerDown. It builds a
 * database holding one serial and one batch for item A, and hands the service a mediator whose
 * list requests fail with that exception.
 */
using AutoMapper;
using Grpc.Core;
using MediatR;
using Microsoft.EntityFrameworkCore;
using miteRen.CodeTableMigrations;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.Batch.Queries;
using miteRen.Core.Application.Client.Features.SerialNumber.Queries;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Infrastructure.Client.Mapping;
using miteRen.Infrastructure.Client.Services;

namespace Infrastructure.Tests;

/// <summary>Serial and batch numbers of an item while the back end can't be reached.</summary>
public class OfflineLookupTests
{
    /// <summary>
    /// One mapper, built from the batch number profile, serves both services and every test case.
    /// </summary>
    private static readonly IMapper Mapper = new MapperConfiguration(c => c.AddProfile<BatchNumberProfile>()).CreateMapper();

    // With the server down the remote query fails at the login before the call, or at the call.
    public static TheoryData<Exception> ServerDown =>
    [
        new NoInternetAccessException("Connection to server failed."),
        new RpcException(new Status(StatusCode.Unavailable, "Error connecting to subchannel."))
    ];

    /// <summary>
    /// The stub reacts only to mediator methods returning Task&lt;List&lt;T&gt;&gt;, giving a task
    /// already faulted with the error; any other method gets null.
    /// </summary>
    private static IMediator Offline<T>(Exception error) => Empty.Of<IMediator>((m, _) => m.ReturnType == typeof(Task<List<T>>)
        ? Task.FromException<List<T>>(error)
        : null);

    // The code tables as downloaded: item A has serial S-1 and batch L-1.
    private static async Task<TestDatabase> Downloaded()
    {
        // The caller owns the returned database and disposes it; the code table context is
        // disposed when this method returns.
        var db = new TestDatabase();
        var options = new DbContextOptionsBuilder<CodeTableDbContext>()
            .UseSqlite($"Data Source={db.Paths.GetCodeTableDbFilePath()};Pooling=false").Options;
        await using var codeTable = new CodeTableDbContext(options);
        await codeTable.Database.EnsureCreatedAsync();
        codeTable.SerialNumbers!.Add(new SerialNumber { ItemCode = "A", Value = "S-1", LegalPersonId = null! });
        codeTable.Batches!.Add(new Batch { ItemCode = "A", Value = "L-1", Amount = 3, LegalPersonId = null! });
        await codeTable.SaveChangesAsync();
        await new MainDbMigrator(db.Factory).Migrate();
        return db;
    }

    [Theory, MemberData(nameof(ServerDown))]
    public async Task SerialNumbersComeFromTheCodeTables(Exception error)
    {
        using var db = await Downloaded();
        var service = new SerialNumberService(null!, db.Factory, Mapper, Offline<SerialNumberDto>(error));

        // Exactly one serial is expected, the seeded S-1, with Used false.
        var serial = Assert.Single(await service.GetSerialNumbers(new GetSerialNumbersQuery { ItemCode = "A" }, default));
        Assert.Equal("S-1", serial.Value);
        Assert.False(serial.Used);
    }

    [Theory, MemberData(nameof(ServerDown))]
    public async Task BatchNumbersComeFromTheCodeTables(Exception error)
    {
        using var db = await Downloaded();
        var service = new BatchNumberService(db.Factory, Mapper, Offline<BatchDto>(error));

        // Only the seeded L-1 batch of item A is expected; its amount is not checked.
        var batch = Assert.Single(await service.GetBatchNumbers(new GetBatchNumbersQuery { ItemCode = "A" }));
        Assert.Equal("L-1", batch.Value);
    }
}
