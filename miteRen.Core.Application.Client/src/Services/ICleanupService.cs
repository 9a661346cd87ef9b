/*
 * Runs an asynchronous cleanup; because it is IDisposable, callers must also dispose it.
 */
namespace miteRen.Core.Application.Client.Services
{
    public interface ICleanupService : IDisposable
    {
        Task Cleanup();
    }
}
