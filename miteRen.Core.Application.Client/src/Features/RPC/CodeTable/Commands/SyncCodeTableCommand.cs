/*
 * Downloads the code table database as a stream of chunks, writes it to a new file, swaps it in
 * for the current database and then runs the migrator. The handler sends a GetCodeTableQuery
 * through the mediator and receives a stream of chunks, which it reads as it writes them to disk.
 * A chunk flagged as a fatal error stops the download, deletes the partial file and returns a
 * localized error with the server's detailed errors attached.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using MediatR;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.DTOs;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.Queries;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.CodeTable.Commands;

public class SyncCodeTableCommand : IRequest<Result>
{
    public SyncCodeTableCommand(string transactionId, int ChunkSize = 256 * 1024)
    {
        TransactionId = transactionId;
        this.ChunkSize = ChunkSize;
    }

    public string TransactionId { get; set; }

    /// <summary>
    /// Size of the file chunks the caller asks for; 256 KiB unless given.
    /// </summary>
    public int ChunkSize { get; set; }
}

public class SyncCodeTableCommandHandler : BaseRpcHandler<SyncCodeTableCommand, Result>
{
    public SyncCodeTableCommandHandler(IMediator mediator, IPosAppDataStoragePathProvider storagePathProvider, ICodeTableMigrator codeTableMigrator, CommonLocalizer loc)
    {
        Mediator = mediator;
        StoragePathProvider = storagePathProvider;
        CodeTableMigrator = codeTableMigrator;
        Loc = loc;
    }

    public IMediator Mediator { get; }
    public IPosAppDataStoragePathProvider StoragePathProvider { get; }
    public ICodeTableMigrator CodeTableMigrator { get; }
    private readonly CommonLocalizer Loc;

    protected override async Task<Result> HandleExceptionResult(Exception ex, SyncCodeTableCommand request, CancellationToken cancellationToken) => await Result.FailureAsync(ex);

    protected override async Task<Result> HandleRequest(SyncCodeTableCommand request, CancellationToken cancellationToken)
    {
        if (Mediator is null) return await Result.FailureAsync("Mediator is null!");
        if (StoragePathProvider is null) return await Result.FailureAsync("StoragePathProvider is null!");

        // The query gets the command's transaction id instead of the fresh UUID that
        // GetCodeTableQuery would otherwise generate.
        var getTableQuery = new GetCodeTableQuery { TransactionId = request.TransactionId };
        Result<IAsyncEnumerable<CodeTableDto>> codeTableResult = await Mediator.Send(getTableQuery, cancellationToken);
        if (codeTableResult is null) return await Result.FailureAsync("Sync result is null!");
        if (!codeTableResult.Succeeded || codeTableResult.Data is null)
        {
            return await Result.FailureAsync(codeTableResult.Errors);
        }

        Result errorResult = null;
        // A leftover new file from an earlier run is removed first, because the stream below opens
        // with FileMode.CreateNew, which throws if the file already exists.
        if (File.Exists(StoragePathProvider.GetNewCodeTableDbFilePath())) File.Delete(StoragePathProvider.GetNewCodeTableDbFilePath());
        StoragePathProvider.EnsureAppDataStoragePath();
        using var fs = new FileStream(StoragePathProvider.GetNewCodeTableDbFilePath(), FileMode.CreateNew);
        try
        {
            // Each non-null chunk that is not EOF has its whole Buffer written in arrival order,
            // while an EOF chunk adds nothing to the file.
            await foreach (CodeTableDto chunk in codeTableResult.Data)
            {
                if (chunk != null && chunk.FatalError)
                {
                    // errorResult is set before returning so that the finally block knows to
                    // delete the partial file.
                    errorResult = await Result.FailureAsync(Loc.GetExceptionDataTableSyncOnServerException());
                    errorResult.AddParam(CodeTableDto.SyncErrors, chunk.GetDetailedErrors());
                    return errorResult;
                }

                if (chunk != null && chunk.EOF == false)
                {
                    await fs.WriteAsync(chunk.Data.Buffer, cancellationToken);
                }
            };
        }
        finally
        {
            // The stream is closed before any delete, replace or move, because those calls need
            // the file released.
            fs.Close();
            if (errorResult is not null && File.Exists(StoragePathProvider.GetNewCodeTableDbFilePath())) File.Delete(StoragePathProvider.GetNewCodeTableDbFilePath());
        }

        // With an existing database, File.Replace puts the new file in place and keeps the
        // previous database as the old-file backup, which is then deleted. On a first sync the new
        // file is simply moved into place.
        if (File.Exists(StoragePathProvider.GetCodeTableDbFilePath())) File.Replace(StoragePathProvider.GetNewCodeTableDbFilePath(), StoragePathProvider.GetCodeTableDbFilePath(), StoragePathProvider.GetOldCodeTableDbFilePath());
        else File.Move(StoragePathProvider.GetNewCodeTableDbFilePath(), StoragePathProvider.GetCodeTableDbFilePath());
        if (File.Exists(StoragePathProvider.GetOldCodeTableDbFilePath())) File.Delete(StoragePathProvider.GetOldCodeTableDbFilePath());

        // Migration runs only once the new database is at its final path, and it is skipped when
        // no migrator was injected.
        if (CodeTableMigrator != null) await CodeTableMigrator.Migrate(cancellationToken);

        return await Result.SuccessAsync();
    }
}
