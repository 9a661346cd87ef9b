/*
 * Declares one cancellable asynchronous Migrate step that returns no value.
 */
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IMigrator
    {
        public Task Migrate(CancellationToken cancellationToken = default);
    }
}
