/*
 * Encodes a wait-for-card-status request whose code depends on WaitForCardRemoved.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class CRWaitForStatusReq : IePayRequest
    {
        public string TerminalName { get; set; }

        public int Timeout { get; set; }

        public bool WaitForCardRemoved { get; set; }

        public int? BeepAfter { get; set; }

        public string Encode()
        {
            // True gives 064 and false gives 065. A null BeepAfter repeats Timeout, so Timeout 30
            // with no BeepAfter and false encodes as T|065|30|30.
            return $"{TerminalName}|{(WaitForCardRemoved ? "064" : "065")}|{Timeout}|{(BeepAfter.HasValue ? BeepAfter : Timeout)}";
        }
    }
}
