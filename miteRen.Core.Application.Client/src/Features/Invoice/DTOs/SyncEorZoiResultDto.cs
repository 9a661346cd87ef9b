/*
 * Plain result holder for a synchronization run. It has a success flag that starts true, a flag
 * for an unsupported backend, an error message, and five counters.
 */
namespace miteRen.Core.Application.Client.Features.Invoice.DTOs;

public class SyncEorZoiResultDto
{
    public bool Succeeded { get; set; } = true;
    public bool UnsupportedBackend { get; set; }
    public string ErrorMessage { get; set; } = string.Empty;
    public int CheckedCount { get; set; }
    public int MatchedCount { get; set; }
    public int RepairedCount { get; set; }
    public int SkippedCount { get; set; }
    public int FailedCount { get; set; }
}
