/*
 * Encodes a state check with code 010 followed by seven empty fields.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class CheckStateReq : IePayRequest, ICheckStateReq
    {
        public string TerminalName { set; get; }

        public string Encode()
        {
            return $"{TerminalName}|010|||||||";
        }
    }
}
