/*
 * Supplies the path of the application configuration file as a string.
 */
namespace miteRen.Core.Application.Client.Services
{
    public interface IPosPathProvider
    {
        string GetAppConfigFilePath();
    }
}
