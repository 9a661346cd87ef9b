/*
 * Encodes a form request with code 080: the terminal name, title, two text lines and the two
 * timeouts, in that order, as pipe-separated fields; a null string becomes an empty field.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class CRFormReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public string Title { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public int TimeoutForKey { get; set; }
        public int TimeoutForString { get; set; }

        public string Encode()
        {
            return $"{TerminalName}|080|{Title}|{Line1}|{Line2}|{TimeoutForKey}|{TimeoutForString}";
        }
    }
}
