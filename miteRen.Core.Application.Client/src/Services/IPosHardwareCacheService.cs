/*
 * Contract for a cache of POS hardware entries. Separate getters return devices, printers,
 * terminals, barcode readers or displays. Entries are added or updated as whole DTOs but removed
 * by id only.
 */
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;

namespace miteRen.Core.Application.Client.Services;

public interface IPosHardwareCacheService
{
    Task<List<PosHardwareDto>> GetPosDevices();
    Task<List<PosHardwareDto>> GetPosPrinters();
    Task<List<PosHardwareDto>> GetPosTerminals();
    Task<List<PosHardwareDto>> GetBarCodeReaders();
    Task<List<PosHardwareDto>> GetPosDisplays();

    Task AddDeviceToCache(PosHardwareDto posHardware);
    Task UpdateDeviceInCache(PosHardwareDto posHardware);
    Task RemoveDeviceFromCache(string id);
}
