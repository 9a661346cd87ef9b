/*
 * Yields the ID of the selected certificate asynchronously, as a string.
 */
namespace miteRen.Core.Application.Client.Services
{
    public interface ICertificateSelectionService
    {
        Task<string> GetCertificateId();
    }
}
