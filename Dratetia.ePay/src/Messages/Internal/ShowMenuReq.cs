/*
 * Encodes a menu request with code 083: the title, preselected index, timeout and the items text,
 * which is passed through already formatted.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class ShowMenuReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public string Title { get; set; }
        public int PreSelectedIndex { get; set; }
        public int Timeout { get; set; }
        public string Items { get; set; }

        public string Encode()
        {
            return string.Format("{0}|083|{1}|{2}|{3}|{4}", TerminalName, Title, PreSelectedIndex, Timeout, Items);
        }
    }
}
