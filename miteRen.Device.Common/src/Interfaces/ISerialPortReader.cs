namespace miteRen.Device.Common.Interfaces
{
    /// <summary>
    /// Cross-platform serial port reader contract.
    /// </summary>
    public interface ISerialPortReader : IDisposable
    {
        /// <summary>
        /// Opens the named port, after which received text is passed to OnDataReceived.
        /// </summary>
        void Open(string port);
        void Close();
        Action<string>? OnDataReceived { get; set; }
    }
}
