namespace miteRen.Core.Application.Client.Services
{
    /// <summary>
    /// Resolves where the register keeps its local data files.
    /// </summary>
    public interface IPosAppDataStoragePathProvider
    {
        string GetAppDataStoragePath();
        string GetMainDBFilePath();
        string GetCodeTableDbFilePath();
        /// <summary>
        /// The new and old code table paths exist alongside the current one, so a replacement file
        /// can be staged and the previous one kept.
        /// </summary>
        string GetNewCodeTableDbFilePath();
        string GetOldCodeTableDbFilePath();

        /// Ensures the existence of folder where pos app data is stored, path returned by GetAppDataStoragePath()
        void EnsureAppDataStoragePath();
    }
}
