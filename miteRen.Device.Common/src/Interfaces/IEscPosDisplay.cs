using miteRen.Device.Common.Emitters;

namespace miteRen.Device.Common.Interfaces
{
    /// <summary>
    /// Represents a customer display device that connects via ESC/POS
    /// </summary>
    public interface IEscPosDisplay
    {
        /// <summary>
        /// Both identifiers default to empty strings, so InitDisplay() can be called with no
        /// arguments.
        /// </summary>
        void InitDisplay(string printerId = "", string printerName = "");

        string DisplayName { get; }

        string DisplayId { get; }

        /// <summary>
        /// Gets the last error message of the customer display
        /// </summary>
        string LastErrorMessage { get; }

        /// <summary>
        /// Gets or sets the time in ms the customer display will wait after every print call.
        /// Use negative number to wait it out after every operation but that is not the preffered way because it will cause
        /// extreme delays in the POS.
        /// </summary>
        int AfterSendDelay { get; set; }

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
        /// Sends (prints) the content of the buffer to the printer and by default after a successfull print the content of the buffer will be cleared
        /// </summary>
        /// <returns>true if the print was successfull, otherwise false</returns>
        Task<bool> Send();

        /// <summary>
        /// A using statement cannot call this, because the interface implements neither IDisposable
        /// nor IAsyncDisposable. Call it and await it explicitly.
        /// </summary>
        Task Dispose();
    }
}
