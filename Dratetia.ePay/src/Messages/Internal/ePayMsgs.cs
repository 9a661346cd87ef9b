/*
 * Defines two responses that fill their properties from the message's split parts.
 */
namespace Dratetia.ePay.Messages.Internal
{
    public sealed class ePayDailyClosingRsp : ePayResponseBase
    {
        public string TerminalId { get; set; }

        public ePayDailyClosingRsp() : base(true, false)
        {
        }

        protected override void DecodeInternal(string[] msgParts)
        {
            // Only part 1 is read; any later parts are ignored.
            TerminalId = msgParts[1];
        }
    }

    internal class ePayCRStateRsp : ePayResponseBase
    {
        public int Request { get; private set; }
        public int Response { get; private set; }

        public ePayCRStateRsp() : base(true, false) { }

        protected override void DecodeInternal(string[] msgParts)
        {
            // Parts 2 and 3 must exist and hold integers, otherwise the indexing or int.Parse
            // throws.
            Request = int.Parse(msgParts[2]);
            Response = int.Parse(msgParts[3]);
        }
    }
}
