/*
 * Synchronously lists installed printers by name and serial ports as SerialPortInfo entries.
 */
using miteRen.Device.Common.Interfaces;
using System.Collections.Generic;

namespace miteRen.Core.Application.Client.Services
{
    public interface IPosHardwareProvider
    {
        List<string> GetInstalledPrinters();
        List<SerialPortInfo> GetSerialPorts();
    }
}
