/*
 * Contract for a networked payment terminal: set it up by address, port, name and id, test or
 * check the connection, exchange messages and send ACK or NAK replies, read incoming text, and
 * close it.
 */
using miteRen.Common.Enumerations;
using System.Threading.Tasks;
using System.Threading;


namespace miteRen.Device.Common.Interfaces
{
    public interface IPosTerminal
    {
        public Task<string> InitTerminal(string ip, int port, string name, string id, CancellationToken cancellationToken = default);
        public Task TryConnection(string ip, int port);
        public string TerminalName { get; }
        public Task<bool> IsTerminalConnected();
        public string TerminalId { get; }
        public string LastErrorMessage { get; }
        public Task SendACK(CancellationToken cancellationToken = default);

        public Task SendNAK(CancellationToken cancellationToken = default);


        /// <summary>
        /// Returns a response type paired with message text, and the recieve flag defaults to true.
        /// </summary>
        public Task<(POSTerminalResponseType result, string message)> Send(string message, CancellationToken cancellationToken = default, bool recieve = true);
        public Task<string> Read(CancellationToken cancellationToken = default);
        public void Close();
    }
}
