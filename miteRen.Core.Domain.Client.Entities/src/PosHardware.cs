/*
 * Describes one point-of-sale device: its name, type and interface, network, serial and platform
 * connection fields, printer name and driver, and a free-form Settings string.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities
{
    public class PosHardware : IEntityWithId<string>
    {
        public string Id { get; set; } = string.Empty;
        public string DeviceName { get; set; } = string.Empty;

        /// <summary>
        /// Device type, interface and printer driver are stored as nullable ints cast from enums,
        /// so reading them means casting the int back to its enum.
        /// </summary>
        public int? DeviceType { get; set; } = (int)POSDeviceType.NONE;

        public int? DeviceInterface { get; set; } = (int)HardwareInterface.NONE;

        public string? IP { get; set; } = string.Empty;
        public int? Port { get; set; } = 0;

        public string? PlatformInterface { get; set; } = string.Empty;

        public string? SerialPort { get; set; } = string.Empty;

        public string? PrinterName { get; set; } = string.Empty;

        public string? TypeId { get; set; } = string.Empty;

        public int? PrinterDriverId { get; set; } = (int)PrinterDriver.Escpos_CT_X;

        public string? Settings { get; set; } = string.Empty;

    }
}
