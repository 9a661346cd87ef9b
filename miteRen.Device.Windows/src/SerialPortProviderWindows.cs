/*
 * Lists the serial port names Windows reports, using each name as both Id and Name.
 */
using System.IO.Ports;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Device.Windows;

public class SerialPortProviderWindows : ISerialPortProvider
{
    public IList<SerialPortInfo> GetSerialPorts()
    {
       return SerialPort.GetPortNames().Select(s => new SerialPortInfo { Id = s, Name = s }).ToList();
    }
}
