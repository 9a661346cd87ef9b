/*
 * Manages POS hardware records: it writes them through PosDbContext and serves reads from a device
 * cache, which it keeps in step after each successful save. Add, update, delete and settings
 * changes refuse read-only devices, then save, and refresh the cache only when SaveChangesAsync
 * reports changed rows. The list and lookup queries read only the cache. External payment
 * terminals are listed only when the query enables their provider. Installed printers and serial
 * ports from the hardware provider are offered minus those already assigned to configured devices.
 * Printer types come from a JSON resource embedded in the device assembly, and summary checks
 * compare configured printers with installed ones.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Application.Client.Features.PosHardware.Commands;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;
using miteRen.Infrastructure.Client.Persistence.App;
using System.Reflection;

namespace miteRen.Presentation.Client.Services
{
    public class PosHardwareConfigurationService : IPosHardwareConfigurationService
    {
        /// <summary>
        /// Reports the printer names installed on the host and the available serial ports.
        /// </summary>
        private readonly IPosHardwareProvider HardwareProvider;
        /// <summary>
        /// The source for every device read in this class. Write methods update it only after the
        /// database save reports at least one changed row.
        /// </summary>
        private readonly IPosHardwareCacheService HardwareCacheService;
        private readonly IPosPrintService PrintService;
        private readonly IMapper Mapper;
        public PosHardwareConfigurationService(IPosHardwareProvider hardwareProvider, IPosHardwareCacheService posHardwareCacheService, IPosPrintService printService, PosDbContext context, IMapper mapper)
        {
            HardwareProvider = hardwareProvider;
            HardwareCacheService = posHardwareCacheService;
            PrintService = printService;
            Mapper = mapper;

            Context = context;
        }

        /// <summary>
        /// Set only in the constructor. Entities loaded through it stay tracked for the life of
        /// this context instance, so later Find calls can return them without a query.
        /// </summary>
        private PosDbContext Context { get; set; }

        /// <summary>
        /// Inner printers and terminals on the internal device interface count as read-only. Update,
        /// delete and settings changes refuse them by returning false.
        /// </summary>
        private static bool IsReadOnly(PosHardware hardware)
        {
            return miteRen.Core.Application.Client.Features.PosHardware.InnerPrinterConfiguration.IsInnerPrinter(hardware)
                || (hardware.DeviceType == (int)PosDeviceType.POSTerminal && hardware.DeviceInterface == (int)PosDeviceInterface.internal_device);
        }

        /// <summary>
        /// Refuses any DTO flagged read-only. It maps the DTO to a new entity and saves it. When
        /// the save reports no rows, it returns false and the cache is left unchanged.
        /// </summary>
        public async Task<bool> AddDevice(AddPosHardwareCommand command, CancellationToken cancellationToken = default)
        {
            if (command.HardwareToAdd.IsReadOnly){
                return false;
            }

            var dbItem = Mapper.Map<PosHardware>(command.HardwareToAdd);
            await Context.AddAsync(dbItem, cancellationToken);
            var result = await Context.SaveChangesAsync(cancellationToken);
            if ( result > 0)
            {
                // The cache receives the command's DTO as it was passed in, not a mapping of the
                // saved entity.
                await HardwareCacheService.AddDeviceToCache(command.HardwareToAdd);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks read-only status twice. It checks the incoming DTO's flag first, then the stored
        /// row through IsReadOnly. A DTO whose flag is cleared still cannot edit a stored inner
        /// printer or internal terminal.
        /// </summary>
        public async Task<bool> UpdateDevice(UpdatePosHardwareCommand command, CancellationToken cancellationToken = default)
        {
            if (command.HardwareToUpdate.IsReadOnly)
            {
                return false;
            }
            var device = await Context.PosHardware.FirstOrDefaultAsync(w => w.Id == command.HardwareToUpdate.Id, cancellationToken);

            if (device is null || IsReadOnly(device))
            {
                return false;
            }

            // Copies the DTO onto the tracked entity. Update then marks the whole entity Modified,
            // so every mapped column is written, not only the changed ones.
            this.Mapper.Map(command.HardwareToUpdate, device);
            this.Context.PosHardware.Update(device);
            var result = await Context.SaveChangesAsync(cancellationToken);
            if (result > 0)
            {
                await HardwareCacheService.UpdateDeviceInCache(command.HardwareToUpdate);
                return true;
            }
            return false;

        }
        /// <summary>
        /// Looks the row up by primary key, then refuses missing or read-only rows. The cache entry
        /// is removed by Id only after the save reports the row deleted.
        /// </summary>
        public async Task<bool> DeleteDevice(DeletePosHardwareCommand command, CancellationToken cancellationToken = default)
        {
            var device = await Context.PosHardware.FindAsync(new object[] { command.ItemToDelete.Id }, cancellationToken);
            if (device is null || IsReadOnly(device))
            {
                return false;
            }

            Context.Remove(device);
            var result = await Context.SaveChangesAsync(cancellationToken);
            if (result > 0)
            {
                await this.HardwareCacheService.RemoveDeviceFromCache(command.ItemToDelete.Id);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Served from the cache, not the database. It returns null when no cached device has the
        /// requested Id.
        /// </summary>
        public async Task<PosHardwareDto?> GetDevice(GetHardwareQuery query, CancellationToken cancellationToken = default)
        {
            var posDevices = await HardwareCacheService.GetPosDevices();
            return posDevices.FirstOrDefault(w => w.Id == query.DeviceId);
        }
        /// <summary>
        /// Counts every cached device, including terminals that GetDeviceList would filter out. For
        /// example, with three printers and two external terminals and all provider flags off, this
        /// returns 5 while the list has 3.
        /// </summary>
        public async Task<int> GetDeviceCount(GetHardwareCountQuery query, CancellationToken cancellationToken = default)
        {
            var posDevices = await HardwareCacheService.GetPosDevices();
            return posDevices.Count;
        }
        /// <summary>
        /// When DeviceType names one of the four handled types, it returns that type's cache list,
        /// and only terminals are filtered. A null DeviceType, or any other value, falls through to
        /// the full device list, where the same terminal filter applies and non-terminal devices
        /// are always kept.
        /// </summary>
        public async Task<IEnumerable<PosHardwareDto>> GetDeviceList(GetHardwareListQuery query, CancellationToken cancellationToken = default)
        {
            if (query.DeviceType != null)
            {
                if (query.DeviceType == PosDeviceType.POSTerminal)
                {
                    var posTerminals = await HardwareCacheService.GetPosTerminals();
                    var filteredTerminals = new List<PosHardwareDto>();

                    foreach (var term in posTerminals)
                    {
                        // Internal device terminals are always listed. Any other terminal is listed only
                        // when its provider flag on the query is set. A provider type matching
                        // none of the four checks is dropped.
                        if (term.DeviceInterface == PosDeviceInterface.internal_device)
                        {
                            filteredTerminals.Add(term);
                            continue;
                        }

                        // A Settings value of the JSON literal null deserializes to null, so that
                        // terminal matches no provider check and is dropped. Text that is not
                        // valid JSON throws, and nothing here catches it.
                        var settings = System.Text.Json.JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(term.Settings);
                        if (settings != null)
                        {
                            // Compares the two values by their ToString text, so they match by
                            // name even though they come from different types.
                            if (settings.POSTerminalType.ToString() == Common.Enumerations.POSTerminal.Bankart.ToString() && query.BankartEnabled)
                            {
                                filteredTerminals.Add(term);
                                continue;
                            }
                        }
                        if (settings != null)
                        {
                            if (settings.POSTerminalType.ToString() == Common.Enumerations.POSTerminal.Lannezo.ToString() && query.LannezoEnabled)
                            {
                                filteredTerminals.Add(term);
                                continue;
                            }
                        }
                        if (settings != null)
                        {
                            if (settings.POSTerminalType.ToString() == Common.Enumerations.POSTerminal.SIXPayments.ToString() && query.SIXPaymentsEnabled)
                            {
                                filteredTerminals.Add(term);
                                continue;
                            }
                        }
                        if (settings != null)
                        {
                            if (settings.POSTerminalType.ToString() == Common.Enumerations.POSTerminal.Monri.ToString() && query.MonriEnabled)
                            {
                                filteredTerminals.Add(term);
                            }
                        }
                    }
                    return filteredTerminals;
                }
                // Printers, barcode readers and displays are returned exactly as the cache holds
                // them, with no filtering.
                if (query.DeviceType == PosDeviceType.Printer)
                {
                    var posPrinters = await HardwareCacheService.GetPosPrinters();
                    return posPrinters;
                }
                if (query.DeviceType == PosDeviceType.BarcodeReader)
                {
                    var barCodeReaders = await HardwareCacheService.GetBarCodeReaders();
                    return barCodeReaders;
                }
                if (query.DeviceType == PosDeviceType.POSDisplay)
                {
                    var posDisplays = await HardwareCacheService.GetPosDisplays();
                    return posDisplays;
                }
            }

            // Reached when DeviceType is null or is a value none of the branches above handles.
            var posDevices = await HardwareCacheService.GetPosDevices();
            var devices = new List<PosHardwareDto>();
            foreach (var device in posDevices)
            {
                // Applies the same rule as the terminal-only branch. For example, with only
                // MonriEnabled set, an internal terminal is kept, a Bankart terminal is dropped
                // and a Monri terminal is kept.
                if (device.DeviceType == PosDeviceType.POSTerminal)
                {
                    if (device.DeviceInterface == PosDeviceInterface.internal_device)
                    {
                        devices.Add(device);
                        continue;
                    }

                    var settings = System.Text.Json.JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(device.Settings);
                    if (settings != null)
                    {
                        if (settings.POSTerminalType.ToString() == Common.Enumerations.POSTerminal.Bankart.ToString() && query.BankartEnabled)
                        {
                            devices.Add(device);
                            continue;
                        }
                    }
                    if (settings != null)
                    {
                        if (settings.POSTerminalType.ToString() == Common.Enumerations.POSTerminal.Lannezo.ToString() && query.LannezoEnabled)
                        {
                            devices.Add(device);
                            continue;
                        }
                    }
                    if (settings != null)
                    {
                        if (settings.POSTerminalType.ToString() == Common.Enumerations.POSTerminal.SIXPayments.ToString() && query.SIXPaymentsEnabled)
                        {
                            devices.Add(device);
                            continue;
                        }
                    }
                    if (settings != null)
                    {
                        if (settings.POSTerminalType.ToString() == Common.Enumerations.POSTerminal.Monri.ToString() && query.MonriEnabled)
                        {
                            devices.Add(device);
                        }
                    }
                }
                else
                {
                    devices.Add(device);
                }
            }
            return devices;
        }
        public async Task<IEnumerable<PosHardwarePrinterTypeDto>> GetPrinterTypes(GetHardwarePrinterTypeListQuery query, CancellationToken cancellationToken = default)
        {
            List<PosHardwarePrinterTypeDto> types = new List<PosHardwarePrinterTypeDto>();
            var deviceAssembly = Assembly.Load("miteRen.Device.Common");
            // Manifest resource names are the assembly's default namespace followed by the file
            // name.
            var printerTypeResource = "miteRen.Device.Common.PrinterTypeInput.json";
            // An absent resource stream leaves the list empty rather than failing.
            if (deviceAssembly != null)
            {
                var printerTypeStream = deviceAssembly.GetManifestResourceStream(printerTypeResource);

                if (printerTypeStream != null)
                {
                    using var reader = new StreamReader(printerTypeStream!);

                    var contents = await reader.ReadToEndAsync(cancellationToken);
                    // When the JSON is the literal null, the method falls back to an empty list
                    // instead of passing null to AddRange.
                    types.AddRange(System.Text.Json.JsonSerializer.Deserialize<List<PosHardwarePrinterTypeDto>>(contents) ?? new List<PosHardwarePrinterTypeDto>());
                    types = types.ToList();
                }
            }
            return types;
        }
        /// <summary>
        /// Lists the installed printers not yet assigned to a configured POS printer. The printer
        /// named in UpdateValue is the exception, so a device being edited still sees its current
        /// printer. For example, with installed A, B, C, configured A, B and UpdateValue B, the
        /// excluded set is [A] and the result is B, C.
        /// </summary>
        public async Task<IEnumerable<PosDeviceInterfaceValueDto>> GetPrinters(GetPrintersQuery query, CancellationToken cancellationToken = default)
        {
            var printers = new List<string>();

            printers.AddRange(HardwareProvider.GetInstalledPrinters());
            var posPrinters = await HardwareCacheService.GetPosPrinters();
            var filtered = posPrinters.Select(s => s.PrinterName).Where(w => w != query.UpdateValue).ToList();

            var result = new List<PosDeviceInterfaceValueDto>();
            // List Contains uses ordinal, case-sensitive string equality, so names differing only
            // in case are not excluded.
            foreach (var item in printers.Where(w => !filtered.Contains(w)))
            {
                result.Add(new PosDeviceInterfaceValueDto
                {
                    Id = item,
                    Name = item,
                });
            }
            return result;
        }
        /// <summary>
        /// Unlike the query overload, this lists configured POS printers rather than installed
        /// ones, using each device's DeviceName as both Id and Name.
        /// </summary>
        public async Task<IEnumerable<PosDeviceInterfaceValueDto>> GetPrinters()
        {
            List<PosDeviceInterfaceValueDto> result = new List<PosDeviceInterfaceValueDto>();

            var printers = await HardwareCacheService.GetPosPrinters();
            result.AddRange(printers.Select(s => new PosDeviceInterfaceValueDto
            {
                Id = s.DeviceName,
                Name = s.DeviceName,
            }).ToList());
            return result;
        }
        /// <summary>
        /// Any exception from the cache is reported as false, not propagated.
        /// </summary>
        public async Task<bool> HasPrinter()
        {
            try
            {
                var printers = await HardwareCacheService.GetPosPrinters();
                return printers.Count > 0;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns true when at least one configured PrinterName matches an installed printer,
        /// ignoring case. No configured printers, or any exception, gives false.
        /// </summary>
        public async Task<bool> HasValidPrinter()
        {
            try
            {
                var windowsPrinters = HardwareProvider.GetInstalledPrinters();
                var posPrinters = await HardwareCacheService.GetPosPrinters();

                var dbPrinters = posPrinters.Select(s => s.PrinterName);
                // The case-insensitive set makes a configured name like "Receipt" match an
                // installed "RECEIPT".
                var set = new HashSet<string>(windowsPrinters, StringComparer.OrdinalIgnoreCase);
                return dbPrinters.Any(set.Contains);
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns true when any configured printer name is not found among the installed printers.
        /// Matching uses the installed collection's own Contains, not the case-insensitive set from
        /// HasValidPrinter. A Win32Exception from the provider reaches the caller, and any other
        /// exception gives false.
        /// </summary>
        public async Task<bool> HasInvalidPrinter()
        {

            try
            {
                var windowsPrinters = HardwareProvider.GetInstalledPrinters();
                var posPrinters = await HardwareCacheService.GetPosPrinters();
                var dbPrinters = posPrinters.Select(p => p.PrinterName).ToList();

                return dbPrinters.Any(p => !windowsPrinters.Contains(p));
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                throw;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Works like GetPrinters, but over serial ports. A port is hidden when any cached device
        /// of any type holds its Id in SerialPort, unless that Id equals UpdateValue.
        /// </summary>
        public async Task<IEnumerable<PosDeviceInterfaceValueDto>> GetSerialPorts(GetSerialPortsQuery query, CancellationToken cancellationToken = default)
        {
            var ports = HardwareProvider.GetSerialPorts();
            var result = new List<PosDeviceInterfaceValueDto>();

            var posDevices = await HardwareCacheService.GetPosDevices();
            var filtered = posDevices.Select(s => s.SerialPort).Where(w => w != query.UpdateValue).ToList();

            foreach (var item in ports.Where(w => !filtered.Contains(w.Id)))
            {
                result.Add(new PosDeviceInterfaceValueDto
                {
                    Id = item.Id,
                    Name = item.Name,
                });
            }
            return result;
        }
        /// <summary>
        /// Returns null when no cached device has the Id. Printers and barcode readers get their
        /// parsed settings, or defaults when Settings is empty or parses to null. Any other device
        /// type gets a DTO with only DeviceId and DeviceType set.
        /// </summary>
        public async Task<PosHardwareSettingsDto?> GetDeviceSettings(GetHardwareSettingsQuery query, CancellationToken cancellationToken = default)
        {
            var posDevices = await HardwareCacheService.GetPosDevices();
            var device = posDevices.FirstOrDefault(f => f.Id.Equals(query.DeviceId));
            if (device != null)
            {
                var result = new PosHardwareSettingsDto { DeviceId = device.Id, DeviceType = device.DeviceType };

                try
                {
                    switch (device.DeviceType)
                    {
                        case PosDeviceType.Printer:
                            result.PrinterSettings = string.IsNullOrEmpty(device.Settings)
                                ? new PosHardwarePrinterSettings()
                                : System.Text.Json.JsonSerializer.Deserialize<PosHardwarePrinterSettings>(device.Settings) ?? new PosHardwarePrinterSettings();
                            break;
                        case PosDeviceType.BarcodeReader:
                            result.ReaderSettings = string.IsNullOrEmpty(device.Settings)
                                ? new PosHardwareReaderSettings()
                                : System.Text.Json.JsonSerializer.Deserialize<PosHardwareReaderSettings>(device.Settings) ?? new PosHardwareReaderSettings();
                            break;
                    }
                }
                catch
                {
                    // Error deserializing - return default settings
                }

                return result;
            }
            return null;

        }
        public async Task<bool> UpdateDeviceSettings(UpdateHardwareSettingsCommand command, CancellationToken cancellationToken = default)
        {
            // The tracked stored row is changed in place, and Modified is set on it below, so
            // every column is written from it. Find is the synchronous lookup.
            var Hardware = Context.PosHardware.Find(command.SettingsToUpdate.DeviceId);

            if (Hardware is null || IsReadOnly(Hardware))
            {
                return false;
            }

            // The device type comes from the command, not from the stored row. A type not listed
            // here leaves Settings unchanged, but the row is still saved.
            switch (command.SettingsToUpdate.DeviceType)
            {
                case PosDeviceType.Printer:
                    Hardware.Settings = System.Text.Json.JsonSerializer.Serialize(command.SettingsToUpdate.PrinterSettings);
                    break;
                case PosDeviceType.BarcodeReader:
                    Hardware.Settings = System.Text.Json.JsonSerializer.Serialize(command.SettingsToUpdate.ReaderSettings);
                    break;
                case PosDeviceType.POSDisplay:
                    Hardware.Settings = System.Text.Json.JsonSerializer.Serialize(command.SettingsToUpdate.DisplaySettings);
                    break;
            }

            Context.Entry(Hardware).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
            var result = await Context.SaveChangesAsync(cancellationToken);
            // Only the cache refresh depends on a positive save count. The method returns true
            // whenever the row exists and is not read-only.
            if (result > 0)
            {
                // Maps the saved entity back to a DTO, so the cache holds the stored values,
                // including the new Settings text.
                var hardwareDto = Mapper.Map<PosHardwareDto>(Hardware);
                await HardwareCacheService.UpdateDeviceInCache(hardwareDto);
            }
            return true;
        }

        public async Task<bool> TestPrint(TestPrinterHardwareCommand command, CancellationToken cancellationToken = default)
        {
            var printerName = string.Empty;
            switch (command.Printer.DeviceInterface)
            {
                case PosDeviceInterface.RawPrinter:
                    printerName = command.Printer.PrinterName;
                    break;
                case PosDeviceInterface.Serial:
                    printerName = command.Printer.SerialPort;
                    break;
                case PosDeviceInterface.Network:
                    printerName = command.Printer.IP;
                    break;
            }

            // Passes the whole printer DTO to the print service. Any exception it throws reaches
            // the caller. Otherwise the method returns true.
            await PrintService.TestPrint(command.Printer);
            return true;
        }

        /// <summary>
        /// Combines cache and database data: the printer count comes from the cache, while the
        /// report count and default parameters come from the database. Each existence flag is
        /// computed only when its parameter has a non-empty value and otherwise keeps its default.
        /// </summary>
        public async Task<PosHardwareInfoDto> GetHardwareInfo(GetHardwareInfoQuery query, CancellationToken cancellationToken = default)
        {
            var info = new PosHardwareInfoDto();

            var posPrinters = await HardwareCacheService.GetPosPrinters();
            info.PrinterCount = posPrinters.Count;

            info.ReportCount = await Context.PosReport.CountAsync(cancellationToken);

            var defaultReport = await Context.PosParameter.Where(w => w.Name == "DefaultReport").Select(s => s.Value).FirstOrDefaultAsync(cancellationToken);
            var defaultPrinter = await Context.PosParameter.Where(w => w.Name == "DefaultPrinter").Select(s => s.Value).FirstOrDefaultAsync(cancellationToken);

            info.DefaultReportSet = !string.IsNullOrEmpty(defaultReport);
            info.DefaultPrinterSet = !string.IsNullOrEmpty(defaultPrinter);

            if (info.DefaultReportSet)
            {
                info.DefaultReportExist = await Context.PosReport.Where(w => w.Id == defaultReport).AnyAsync(cancellationToken);
            }

            if (info.DefaultPrinterSet)
            {
                // The stored DefaultPrinter value is matched against cached printer Ids, not
                // printer names.
                info.DefaultPrinterExist = posPrinters.Where(w => w.Id == defaultPrinter).Any();
            }

            return info;
        }

        public async Task<bool> GetDrawerSupport(GetDrawerSupportQuery query, CancellationToken cancellationToken = default)
        {
            // Goes through GetDeviceList with the Printer type, so this reads the unfiltered
            // cached printer list.
            var printers = await GetDeviceList(new GetHardwareListQuery { DeviceType = PosDeviceType.Printer }, cancellationToken).ConfigureAwait(false);
            var settingList = printers.Select(f => string.IsNullOrEmpty(f.Settings)
                ? new PosHardwarePrinterSettings()
                : System.Text.Json.JsonSerializer.Deserialize<PosHardwarePrinterSettings>(f.Settings)).ToList();
            // Any printer whose settings show cash-drawer support makes this true, and so does any
            // printer whose Settings JSON is the literal null. No printers gives false, and
            // invalid JSON throws.
            return settingList.Any(f => f == null || f.CashDrawerSupport);
        }
    }
}
