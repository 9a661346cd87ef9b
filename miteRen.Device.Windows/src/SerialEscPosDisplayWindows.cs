/*
 * Drives a serial customer display. Write calls append bytes to commandBuffer, and Send pushes the
 * whole buffer out of a serial port whose name matches DisplayId or DisplayName. The port is
 * opened on the first Send and kept open for later calls until Dispose closes it. The buffer is
 * emptied after every Send, whether it succeeded or not.
 */
using System.IO.Ports;
using miteRen.Device.Common;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Device.Windows;

public class SerialEscPosDisplayWindows : IEscPosDisplay
{
    protected string lastErrorMessage = "";
    private string displayId = string.Empty;
    private string displayName = string.Empty;

    public int AfterSendDelay { get; set; } = 500;

    /// <summary>
    /// Bytes accumulate here across Write calls until the next Send or Dispose.
    /// </summary>
    protected List<byte> commandBuffer = new List<byte>();
    private SerialPort? _serialPort = null;

    /// <summary>
    /// Sets the names that Send matches against the system's port list.
    /// </summary>
    public void InitDisplay(string printerId = "", string printerName = "")
    {
        displayId = printerId;
        displayName = printerName;
    }

    public string LastErrorMessage
    {
        get { return lastErrorMessage; }
    }

    public string DisplayName
    {
        get { return displayName; }
    }

    public string DisplayId
    {
        get { return displayId; }
    }

    public void Write(params byte[][] bytes)
    {
        foreach (var byteItem in bytes)
        {
            commandBuffer.AddRange(byteItem);
        }
    }

    public void Write(byte[] bytes)
    {
        commandBuffer.AddRange(bytes);
    }

    /// <summary>
    /// Closes and releases the port and drops any unsent bytes. It does nothing when no port was
    /// opened.
    /// </summary>
    public async Task Dispose()
    {
        if (_serialPort != null)
        {
            _serialPort.Close();
            _serialPort.Dispose();
            commandBuffer.Clear();
            _serialPort = null;
        }

        await Task.CompletedTask;
    }

    public async Task<bool> Send()
    {
        await Task.Delay(10);

        try
        {
            lastErrorMessage = "";
            // Only an exact match on id or name is accepted. Example: DisplayName "COM3" matches
            // only if Windows lists "COM3".
            string portName = SerialPort.GetPortNames().Where(f => f.Equals(DisplayId) || f.Equals(DisplayName)).FirstOrDefault();

            if (string.IsNullOrEmpty(portName))
            {
                lastErrorMessage = "Ne najdem tiskalnika na vratih " + DisplayName;
                return false;
            }

            // The port is created once at 9600 baud and reused. Later calls ignore a changed id or
            // name until Dispose clears it.
            _serialPort ??= new SerialPort(portName, 9600);

            if (!_serialPort.IsOpen)
                _serialPort.Open();

            // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix.
            BinaryWriter writer = new BinaryWriter(_serialPort.BaseStream);
                    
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
            // Runs on failure too, so a failed send discards its content.
            commandBuffer.Clear();
        }

        return true;
    }
}
