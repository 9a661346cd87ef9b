namespace miteRen.Core.Application.Client.Services
{
    /// <summary>
    /// Applies pending migrations to the main database.
    /// </summary>
    public interface IMainDbMigrator : IMigrator
    {
    }
}
