namespace miteRen.Core.Application.Client.Services;

/// <summary>
/// File dialog and storage for the platform.
/// </summary>
public interface IFileManagerService
{
    Task<string> PickFolderAsync();
    Task SaveFileAsync(string filePath, string fileName, byte[] data);
    /// <summary>Asks where to save the PDF, then builds and writes it; a cancel writes nothing.</summary>
    Task SavePdfAsync(string fileName, Func<Task<byte[]>> getData);
}
