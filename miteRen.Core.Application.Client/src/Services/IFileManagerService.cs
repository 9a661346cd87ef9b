/*
 * Picks a folder, saves raw bytes, and saves a PDF whose bytes come from a deferred callback.
 */
namespace miteRen.Core.Application.Client.Services;

public interface IFileManagerService
{
    Task<string> PickFolderAsync();
    Task SaveFileAsync(string filePath, string fileName, byte[] data);
    Task SavePdfAsync(string fileName, Func<Task<byte[]>> getData);
}
