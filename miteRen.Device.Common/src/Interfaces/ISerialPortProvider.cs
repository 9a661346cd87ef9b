/*
 * Contract that lists the available serial ports as port info records.
 */
using miteRen.Device.Common.Model;
using System.Collections.Generic;

namespace miteRen.Device.Common.Interfaces
{
    public interface ISerialPortProvider
    {
        IList<SerialPortInfo> GetSerialPorts();
    }

}
