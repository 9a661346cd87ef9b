/*
 * Prints buffered ESC/POS commands to a serial port, including a paired Bluetooth printer exposed
 * as a COM port. The port is found by matching PrinterId or PrinterName against the system's port
 * list. Connect and Print each open their own port at 9600 baud and close it before returning, so
 * no port stays open between calls.
 */
using System.IO.Ports;
using miteRen.Device.Common;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Device.Windows;

public class SerialEscPosPrinterWindows : EscPosPrinterBase, IEscPosPrinter
{
    public SerialEscPosPrinterWindows(string bluetoothIdOrCOMPort, PrinterType printerType = PrinterType.EPSON)
    {
        // The same value becomes both id and name, so either comparison below can match it.
        InitPrinter(bluetoothIdOrCOMPort, bluetoothIdOrCOMPort, printerType);
    }

    /// <summary>
    /// Checks that the port is present and can be opened; it is closed again.
    /// </summary>
    public override async Task<bool> Connect()
    {
        await Task.Delay(10);
        try
        {
            lastErrorMessage = "";
            string? portName = SerialPort.GetPortNames().FirstOrDefault(f => f.Equals(PrinterId) || f.Equals(PrinterName));
            if (string.IsNullOrEmpty(portName))
            {
                lastErrorMessage = "Ne najdem tiskalnika na vratih " + PrinterName;
                return false;
            }
            // The using disposes the port on return, so this is only an open test.
            using var serialPort = new SerialPort(portName, 9600);
            serialPort.Open();
            return serialPort.IsOpen;
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            return false;
        }
    }

    public override async Task<bool> Print(string dokName = "")
    {
        await Task.Delay(10);

        // Local to the call, so each print opens the port anew.
        SerialPort? _serialPort = null;

        try
        {
            lastErrorMessage = "";
            string portName = SerialPort.GetPortNames().Where(f => f.Equals(PrinterId) || f.Equals(PrinterName)).FirstOrDefault();

            if (string.IsNullOrEmpty(portName))
            {
                lastErrorMessage = "Ne najdem tiskalnika na vratih " + PrinterName;
                return false;
            }

            _serialPort = new SerialPort(portName, 9600);
            _serialPort.Open();

            BinaryWriter writer = new BinaryWriter(_serialPort.BaseStream);
                    
            // The whole buffer is written as raw bytes. The pauses around Flush run while the port
            // is still open, before the finally block closes it.
            writer.Write(commandBuffer.ToArray());
            await Task.Delay(100);

            writer.Flush();
            await Task.Delay(100);

        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            return false;
        }
        finally
        {
            // Null-conditional calls cover the early return, when no port was created.
            _serialPort?.Close();
            _serialPort?.Dispose();
        }

        return true;
    }
}
