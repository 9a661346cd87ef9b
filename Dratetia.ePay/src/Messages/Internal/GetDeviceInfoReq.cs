/*
 * Encodes only the bare code 003, with no terminal name or separators.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class GetDeviceInfoReq : IePayRequest
    {
        public string TerminalName { get; set; }

        public string Encode()
        {
            return string.Format("003");
        }
    }
}
