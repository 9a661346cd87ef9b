/*
 * Records a printed copy of a document, with an optional reason, and reads how many copies an
 * invoice has.
 */
using miteRen.Common.Enumerations;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IPosPrintCopyProxy
    {
        Task<bool> AddPrintCopy(string documentId, DocumentType documentType, string printReason = "");
        Task<int> GetPrintCopyNumber(string invoiceId);
    }
}
