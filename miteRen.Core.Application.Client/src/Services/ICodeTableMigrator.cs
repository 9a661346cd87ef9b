namespace miteRen.Core.Application.Client.Services
{
    /// <summary>
    /// Applies pending migrations to the code table database.
    /// </summary>
    public interface ICodeTableMigrator : IMigrator
    {
    }
}
