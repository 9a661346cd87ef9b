/*
 * Declares management of configured POS hardware. It lists, counts, fetches, adds, updates and
 * deletes entries, and it covers printer types, system printers and serial ports, per-device
 * settings, test printing, hardware info and cash drawer support. Members take a query or command
 * object with an optional token and return either a flag or the requested data.
 */
using miteRen.Core.Application.Client.Features.PosHardware.Commands;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IPosHardwareConfigurationService
    {
        Task<bool> DeleteDevice(DeletePosHardwareCommand command, CancellationToken cancellationToken = default);

        Task<IEnumerable<PosHardwareDto>> GetDeviceList(GetHardwareListQuery query, CancellationToken cancellationToken= default);
        Task<int> GetDeviceCount(GetHardwareCountQuery query, CancellationToken cancellationToken= default);
        Task<PosHardwareDto> GetDevice(GetHardwareQuery query, CancellationToken cancellationToken = default);

        Task<bool> AddDevice(AddPosHardwareCommand command, CancellationToken cancellationToken = default);
        Task<bool> UpdateDevice(UpdatePosHardwareCommand command, CancellationToken cancellationToken = default);

        Task<IEnumerable<PosHardwarePrinterTypeDto>> GetPrinterTypes(GetHardwarePrinterTypeListQuery query, CancellationToken cancellationToken = default);

        Task<IEnumerable<PosDeviceInterfaceValueDto>> GetPrinters(GetPrintersQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// Overload that takes no query.
        /// </summary>
        Task<IEnumerable<PosDeviceInterfaceValueDto>> GetPrinters();
        /// <summary>
        /// These three checks take no arguments and each returns its own flag, so a caller can tell
        /// having a printer apart from having a valid or an invalid one.
        /// </summary>
        Task<bool> HasPrinter();
        Task<bool> HasValidPrinter();
        Task<bool> HasInvalidPrinter();

        /// <summary>
        /// Returns serial ports in the same PosDeviceInterfaceValueDto shape as GetPrinters, so
        /// both are consumed the same way.
        /// </summary>
        Task<IEnumerable<PosDeviceInterfaceValueDto>> GetSerialPorts(GetSerialPortsQuery query, CancellationToken cancellationToken = default);

        /// <summary>
        /// GetDeviceSettings and UpdateDeviceSettings form a read/write pair over
        /// PosHardwareSettingsDto, separate from the PosHardwareDto handled by GetDevice and
        /// UpdateDevice.
        /// </summary>
        Task<PosHardwareSettingsDto> GetDeviceSettings(GetHardwareSettingsQuery query, CancellationToken cancellationToken = default);
        Task<bool> UpdateDeviceSettings(UpdateHardwareSettingsCommand command, CancellationToken cancellationToken = default);

        /// <summary>
        /// Reports success as a flag, whereas IPosPrintService.TestPrint takes a PosHardwareDto and
        /// returns only a task.
        /// </summary>
        Task<bool> TestPrint(TestPrinterHardwareCommand command, CancellationToken cancellationToken = default);

        Task<PosHardwareInfoDto> GetHardwareInfo(GetHardwareInfoQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns only a flag for drawer support; the drawer itself is opened through
        /// IPosPrintService.OpenCashDrawer.
        /// </summary>
        Task<bool> GetDrawerSupport(GetDrawerSupportQuery query, CancellationToken cancellationToken = default);
    }
}
