/*
 * Contract with a single void call that requests customer display synchronization.
 */
namespace miteRen.Core.Application.Client.Services;

public interface ICustomerDisplaySynchronizationTrigger
{
    public void RequestSynchronization();
}
