/*
 * Drives a POS line display. It initializes the display from an optional hardware entry, writes or
 * clears lines, shows an item with the total, resets to a default view and deinitializes. Display
 * is a reactive subject, so display items can be both pushed and observed through it.
 */
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using System.Text;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IPosDisplayService
    {
        Task Deinitialize();

        Task<bool> InitializeDisplay(PosHardwareDto? display, CancellationToken cancellationToken = default);
        Task DisplayInLine(string line = "", string line2 = "", Encoding encoding = null);
        Task ClearDisplay(bool send = false);

        Task DisplayItem(InvoiceItemDto item, decimal totalAmount);
        Task ShowDefaultView();

        int CharsInLine { get; set; }
        int Rows { get; set; }
        bool IsInitialized { get; }
        System.Reactive.Subjects.ISubject<PosDisplayItem> Display { get; }
    }
}
