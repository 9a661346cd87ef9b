using miteRen.Device.Common.Emitters;

namespace miteRen.Device.Common.Interfaces
{
    /// <summary>
    /// Represents a printer that connects via ESC/POS
    /// </summary>
    public interface IEscPosPrinter
    {
        /// <summary>
        /// Unlike IEscPosDisplay, a printer exposes Clear, Connect and a timeout; the display
        /// interface has none of these.
        /// </summary>
        string PrinterName { get; }

        string PrinterId { get; }

        PrinterType PrinterType { get; }

        /// <summary>
        /// Gets the last error message of the printer
        /// </summary>
        string LastErrorMessage { get; }

        /// <summary>
        /// Gets or sets the time in ms the printer will wait after every print call.
        /// Use negative number to wait it out after every operation but that is not the preffered way because it will cause
        /// extreme delays in the POS.
        /// </summary>
        int AfterPrintDelay { get; set; }

        /// <summary>
        /// Gets or sets the time in ms the printer will wait for the operation to complete.
        /// </summary>
        int TimeoutInMilliseconds { get; set; }

        Task<bool> Connect();

        /// <summary>
        /// Writes the specified byte arrays to the internal stream
        /// </summary>
        /// <param name="bytes">The byte arrays to push into the buffer</param>
        void Write(params byte[][] bytes);

        /// <summary>
        /// Writes the specified byte array to the internal stream
        /// </summary>
        /// <param name="bytes">The byte array to push into the buffer</param>
        void Write(byte[] bytes);

        /// <summary>
        /// Clears the internal in memory buffer
        /// </summary>
        void Clear();

        /// <summary>
        /// Sends (prints) the content of the buffer to the printer and by default after a successfull print the content of the buffer will be cleared
        /// </summary>
        /// <returns>true if the print was successfull, otherwise false</returns>
        Task<bool> Print(string dokName = "");
    }
}
