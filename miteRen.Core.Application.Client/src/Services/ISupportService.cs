/*
 * Declares a single parameterless asynchronous call that sends data to support.
 */
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface ISupportService
    {
        Task SendDataToSupport();
    }
}
