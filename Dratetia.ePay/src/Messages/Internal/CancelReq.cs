/*
 * Encodes only the bare code 001, with no terminal name or separators.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class CancelReq : IePayRequest
    {
        public string TerminalName { get; set; }

        public string Encode()
        {
            return "001";
        }
    }
}
