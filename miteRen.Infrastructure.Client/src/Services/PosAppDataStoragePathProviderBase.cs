using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Infrastructure.Client.Services
{
    /// <summary>
    /// Each subclass decides the concrete locations of the app data folder, the code table
    /// databases and the main database.
    /// </summary>
    public abstract class PosAppDataStoragePathProviderBase : IPosAppDataStoragePathProvider
    {
        /// <summary>
        ///     Makes sure the App Data paths exits such as code table and temp
        /// </summary>
        public abstract void EnsureAppDataStoragePath();

        /// <summary>
        ///     Gets the App Data path
        /// </summary>
        public abstract string GetAppDataStoragePath();

        /// <summary>
        ///     Gets the static Code Table DB file path
        /// </summary>
        public abstract string GetCodeTableDbFilePath();

        /// <summary>
        ///     Gets the new Code Table DB file path
        /// </summary>
        public abstract string GetNewCodeTableDbFilePath();

        /// <summary>
        ///     Gets the old Code Table DB file path
        /// </summary>
        public abstract string GetOldCodeTableDbFilePath();

        /// <summary>
        ///     Gets the path of the main database
        /// </summary>
        public abstract string GetMainDBFilePath();
    }
}
