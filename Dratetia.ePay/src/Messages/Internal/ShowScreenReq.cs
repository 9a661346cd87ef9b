/*
 * Encodes a request to show a named screen with code 082. It is followed by the language, the
 * timeout, and the commands and field values texts exactly as supplied.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class ShowScreenReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public string ScreenName { get; set; }
        public string Langugage { get; set; }
        public int Timeout { get; set; }
        public string Commands { get; set; }
        public string FieldValues { get; set; }

        public string Encode()
        {
            return $"{TerminalName}|082|{ScreenName}|{Langugage}|{Timeout}|{Commands}|{FieldValues}";
        }
    }
}
