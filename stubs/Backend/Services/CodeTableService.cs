// Stand-in for the back end's code-table download (CodeTable): builds a code-table database with the
// client's own schema (011 CodeTableDbContext and its migrations), fills it from the seed file's
// CodeTable rows and streams the file in chunks; a download can be cancelled by its transaction id.
using System.Collections.Concurrent;
using System.Text.Json;
using Google.Protobuf;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using miteRen.CodeTableMigrations;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class CodeTableService(Store store) : CodeTable.CodeTableBase
{
    private const int ChunkSize = 64 * 1024;
    private static readonly ConcurrentDictionary<string, CancellationTokenSource> Downloads = new();

    public override async Task GetFile(GetFileRequest request, IServerStreamWriter<GetFileResponse> responseStream, ServerCallContext context)
    {
        using var cancellation = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken);
        Downloads[request.TransactionId] = cancellation;
        try
        {
            byte[] database;
            try
            {
                database = Build(store.Seed.CodeTable);
            }
            catch (Exception e)
            {
                await responseStream.WriteAsync(new GetFileResponse { FatalError = true, ErrorMessage = e.Message });
                return;
            }
            for (var offset = 0; offset < database.Length; offset += ChunkSize)
            {
                cancellation.Token.ThrowIfCancellationRequested();
                var size = Math.Min(ChunkSize, database.Length - offset);
                await responseStream.WriteAsync(new GetFileResponse { Data = new FileChunk { Buffer = ByteString.CopyFrom(database, offset, size), Size = size } });
            }
            await responseStream.WriteAsync(new GetFileResponse { Eof = true });
        }
        finally
        {
            Downloads.TryRemove(request.TransactionId, out _);
        }
    }

    public override Task<CancelTransactionResponse> CancelTransaction(CancelTransactionRequest request, ServerCallContext context)
    {
        var running = Downloads.TryGetValue(request.TransactionId, out var download);
        download?.Cancel();
        return Task.FromResult(new CancelTransactionResponse { Success = running });
    }

    /// <summary>Creates the code-table database in a temporary file and returns its bytes.</summary>
    public static byte[] Build(JsonElement rows)
    {
        var path = Path.Combine(Path.GetTempPath(), $"codetable-{Guid.NewGuid():N}.db");
        try
        {
            var options = new DbContextOptionsBuilder<CodeTableDbContext>()
                .UseSqlite($"Data Source={path};Pooling=False")
                .ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning))
                .Options;
            using (var context = new CodeTableDbContext(options))
            {
                context.Database.Migrate();
                if (rows.ValueKind == JsonValueKind.Object)
                    foreach (var set in rows.EnumerateObject())
                    {
                        var property = typeof(CodeTableDbContext).GetProperty(set.Name)
                            ?? throw new InvalidOperationException($"The code table has no set {set.Name}.");
                        var entityType = property.PropertyType.GetGenericArguments()[0];
                        var entities = (System.Collections.IEnumerable)set.Value.Deserialize(typeof(List<>).MakeGenericType(entityType))!;
                        context.AddRange(entities.Cast<object>());
                    }
                context.SaveChanges();
            }
            return File.ReadAllBytes(path);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
