/*
 * Encodes a screen request whose code comes from the internally set CommandId. The JSON text
 * follows, then IsIdle as 1 or 0.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class ScreenReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public string Json { get; set; }
        internal string CommandId { get; set; }
        public bool IsIdle { get; set; }

        public string Encode()
        {
            return $"{TerminalName}|{CommandId}|{Json}|{(IsIdle ? 1 : 0)}";
        }
    }
}
