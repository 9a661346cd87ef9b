/*
 * Describes one message of the code table download: a file chunk, an EOF flag that defaults to
 * true, and a fatal error flag with server errors serialized as JSON.
 */
using miteRen.Common.DTOs;
using System.Text.Json;

namespace miteRen.Core.Application.Client.Features.RPC.CodeTable.DTOs;

public class CodeTableDto
{
    public static string SyncErrors = "SyncErrors";
    public string ErrorMessage { get; set; }
    public string SerializedErrors { get; set; }
    public bool FatalError { get; set; }

    public List<ServerSyncExceptionDto> GetDetailedErrors()
    {
        // A null or empty string, or JSON that deserializes to null, yields an empty list instead
        // of null.
        if (string.IsNullOrEmpty(SerializedErrors)) return new();

        return JsonSerializer.Deserialize<List<ServerSyncExceptionDto>>(SerializedErrors) ?? new();
    }

    public FileChunk Data { get; set; } = new();

    public bool EOF = true;
}

public class FileChunk
{
    public byte[] Buffer { get; set; } = Array.Empty<byte>();
    public int Size { get; set; } = 0;
}
