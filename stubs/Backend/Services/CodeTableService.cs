// Stand-in for the back end's code-table download (CodeTable): builds a code-table database with the
// client's own schema (011 CodeTableDbContext and its migrations), fills it from the seed file's
// CodeTable rows (of its Parameter rows, the asking device's company's only) and then the parameters
// (but the terminal licence flags) and tile schemas the devices saved and the customers the customer
// register answers (same Id replaces), and streams the file in chunks; a download can be cancelled by
// its transaction id.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;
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
    private static readonly string[] LicenceFlags = ["PosTerminalEnabled", "BankartEnabled", "SIXPaymentsEnabled", "LannezoEnabled", "MonriEnabled"];

    public override async Task GetFile(GetFileRequest request, IServerStreamWriter<GetFileResponse> responseStream, ServerCallContext context)
    {
        using var cancellation = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken);
        Downloads[request.TransactionId] = cancellation;
        try
        {
            byte[] database;
            try
            {
                database = Build(Rows(store.DeviceOf(context)));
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

    /// <summary>
    /// The seed's rows (its Parameter rows of the asking device's company only), then the parameters and
    /// tile schemas saved for that company (the parameters of every premise and device or of its own, as
    /// RefreshParameters hands them), and the customers of the customer register (LegalPersonsService:
    /// the seed's and those kept from documents); a saved terminal licence flag is not handed back, as
    /// the licence is not the device's to give.
    /// </summary>
    private JsonElement Rows(SeedDevice? device)
    {
        var rows = JsonNode.Parse(store.Seed.CodeTable.ValueKind == JsonValueKind.Object ? store.Seed.CodeTable.GetRawText() : "{}")!.AsObject();
        if (rows["Parameter"] is JsonArray seedParameters)
            foreach (var other in seedParameters.Where(r => (string?)r?["CompanyId"] != device?.CompanyID).ToList())
                seedParameters.Remove(other);
        var (parameters, schemas) = store.Read(d => (d.Parameters.Select(ParameterMessage.Parser.ParseJson).ToList(),
            d.TileSchemas.Select(TileSchemaRequest.Parser.ParseJson).ToList()));
        Put(rows, "Parameter", parameters
            .Where(p => device != null && p.BackendCompanyId == device.CompanyID
                && (p.BuisnessPremiseId.Length == 0 || p.BuisnessPremiseId == device.BusinessPremiseID)
                && (p.ElectronicDeviceId.Length == 0 || p.ElectronicDeviceId == device.ElectronicDeviceID)
                && !LicenceFlags.Contains(p.Name))
            .Select(p => JsonSerializer.SerializeToNode(new { p.Id, p.Name, p.Value, CompanyId = p.BackendCompanyId, p.ElectronicDeviceId, p.BuisnessPremiseId, p.UserId, p.ViewMode })!));
        Put(rows, "TileSchema", schemas.Where(s => s.CompanyId == device?.CompanyID)
            .Select(s => JsonSerializer.SerializeToNode(new { s.Id, s.Name, s.Schema, s.Active })!));
        Put(rows, "LegalPersons", new LegalPersonsService(store).Customers
            .Select(c => JsonSerializer.SerializeToNode(new { c.Id, c.Name, c.Address, c.StreetNumber, c.PostCode, c.City, c.CountryCode,
                c.VatNumber, c.RegistrationNumber, c.IdentificationNumber, c.IBANNumber, c.PhoneNumber, c.GSM, c.EMail,
                VATLiability = c.VATLiability ? 1 : 2, c.Discount, c.LoyalityCardNumber, c.LoyalityCardValid })!));
        return JsonSerializer.SerializeToElement(rows);
    }

    /// <summary>Adds the saved rows to the set, each in place of the row with the same Id.</summary>
    private static void Put(JsonObject rows, string set, IEnumerable<JsonNode> saved)
    {
        if (rows[set] is not JsonArray list)
            rows[set] = list = [];
        foreach (var row in saved)
        {
            foreach (var same in list.Where(r => (string?)r?["Id"] == (string?)row["Id"]).ToList())
                list.Remove(same);
            list.Add(row);
        }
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
