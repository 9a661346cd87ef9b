/*
 * Holds a terminal's reply to an amount confirmation and encodes it as one pipe-separated line
 * with message code 070.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dratetia.ePay.Messages.Internal
{
    internal class ConfirmAmountRsp : IePayRequest
    {
        public string TerminalName { get; set; }

        public decimal Amount { get; set; }

        public bool CancelTransaction { get; set; }

        /// <summary>
        /// Each entry is encoded as key:value, with entries joined by commas; an empty dictionary
        /// gives an empty field.
        /// </summary>
        public Dictionary<string, string> CustomData { get; set; }
        public string AcquirerTid { get; set; }

        /// <summary>
        /// Throws when CustomData is null. Amount uses the invariant culture's decimal separator, for
        /// example "12.50".
        /// </summary>
        public string Encode()
        {
            // Terminal T1, amount 12.5, no cancel, entry a=b and tid X encode as
            // T1|070|12.5|0|a:b|X; a null TerminalName or AcquirerTid gives an empty field.
            return $"{TerminalName}|070|{Amount.ToString(CultureInfo.InvariantCulture)}|{(CancelTransaction ? 1 : 0)}|{string.Join(",", CustomData.Select(kpv => kpv.Key + ":" + kpv.Value).ToArray())}|{AcquirerTid}";
        }
    }
}
