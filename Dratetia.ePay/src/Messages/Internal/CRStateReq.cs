/*
 * Encodes the code 062 request for one terminal, ending with an empty trailing field.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class CRStateReq : IePayRequest
    {
        public string TerminalName { get; set; }

        public string Encode()
        {
            return $"{TerminalName}|062|";
        }
    }
}
