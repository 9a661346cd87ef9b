/*
 * Supplies the database file path used by logging.
 */
namespace miteRen.Common.Interfaces.Logger;

public interface ILogPathProvider
{
    string GetDbFilePath();
}
