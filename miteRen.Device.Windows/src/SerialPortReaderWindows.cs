/*
 * Reads text lines from a serial device such as a scanner. Open attaches a handler to a new port.
 * Incoming text collects in Line until a CR or LF appears, and then the whole collected text goes
 * to OnDataReceived. A failed Open latches the reader off for the rest of its life.
 */
using System.IO.Ports;
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Device.Windows;

public sealed class SerialPortReaderWindows : ISerialPortReader, IDisposable
{
    public Action<string> OnDataReceived { get; set; }

    private SerialPort? serialPort;
    private string Line { get; set; }
    /// <summary>
    /// Once set it is never reset, so later Open calls return silently.
    /// </summary>
    private bool serialUnavailable = false;
    private CommonLocalizer Loc { get; }

    public SerialPortReaderWindows(CommonLocalizer loc)
    {
        Loc = loc;
    }

    public void Close()
    {
        if (serialPort is not null && serialPort.IsOpen) serialPort.Close();
        serialPort?.Dispose();
    }
    
    public void Dispose()
    {
        Close();
        serialPort = null;
    }

    public void Open(string port)
    {
        if (serialUnavailable) return;

        try
        {
            if (serialPort != null && serialPort.IsOpen)
            {
                Close();
            }

            // The port uses SerialPort defaults apart from the name, such as 9600 baud. The
            // handler is attached before Open so no early data is missed.
            serialPort = new SerialPort(port);
            serialPort.DataReceived += SerialPort_DataReceived;
            serialPort.Open();
        }
        catch (Exception e)
        {
            serialUnavailable = true;
            throw new UserFriendlyException(e.Message, Loc.GetDeviceScannerUnavailable(serialPort.PortName));
        }
    }

    private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
        try
        {
            SerialPort sp = (SerialPort)sender;
            
            String indata = sp.ReadExisting();
            // Line starts out null, and concatenating onto null gives just the new text.
            Line += indata;

            // The text is delivered with its terminator. Example: "12" then "34\r\n" gives a
            // single "1234\r\n", but "1234\r" and "\n" arriving separately give two calls, the
            // second being just "\n".
            if (Line.Contains('\n') || Line.Contains('\r')) 
            { 
                // This runs on the thread that raises DataReceived, not the caller's thread.
                // Exceptions from the handler are swallowed by the catch below.
                OnDataReceived?.Invoke(Line ?? ""); 
                Line = string.Empty; 
            };
        }
        catch
        {
        }
    }
}
