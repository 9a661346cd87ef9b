using System;
using System.Collections.Generic;

namespace Dratetia.ePay
{
    /// <summary>
    /// Connection and resolving options for the terminal. The constructor sets the defaults, and
    /// FromDictionary builds an instance from string key/value configuration.
    /// </summary>
    public class ePayInterfaceSettings
    {
        public string ActiveTab { get; set; }


        /// <summary>
        /// Use this callback to connect via network card (like Ethernet/Wifi/3G, etc.)
        /// </summary>
        public Action PreConnectCallback { get; set; }

        public string IP { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// Tiemout in milliseconds. This timeout is uses when waiting for response from ePay.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// Connect timeout in milliseconds. Use this when establishing connection to the device.
        /// </summary>
        public int ConnectTimeout { get; set; }

        /// <summary>
        /// Controls whether to be notified when transaction is in WaitingConfirmation state.
        /// </summary>
        public bool ResolveWaitingConfirmation { get; set; }

        /// <summary>
        /// Controls whether to be notified when transaction is in WaitingCompletion state.
        /// </summary>
        public bool ResolveWaitingCompletion { get; set; }

        /// <summary>
        /// Controls whether to be notified when transaction is in WaitingVoiceAuthorisation state.
        /// </summary>
        public bool ResolveWaitingVoiceAuthorisation { get; set; }

        /// <summary>
        /// Controls whether ePayInterface should handle payment requests when another transaction is already in progress. Raises WaitingCompletion or WaitingConfirmation event. Default is false (disallow resolving).
        /// </summary>
        public bool AllowResolvingDuringTransaction { get; set; }

        /// <summary>
        /// When true, the connection is not closed between requests. Useful for very busy integrations.
        /// Since requests from multiple threads are queued, only one thread needs an open connection.
        /// You should make sure that one instance of ePayInterface is used for all your requests.
        /// </summary>
        public bool HoldConnectionOpen { get; set; }

        /// <summary>
        /// Builds settings from configuration strings. The IP, port and timeout keys must be
        /// present, or the indexer throws KeyNotFoundException. The optional keys keep the
        /// constructor defaults when they are absent. Malformed values throw from Parse.
        /// </summary>
        public static ePayInterfaceSettings FromDictionary(Dictionary<string, string> dictionary)
        {
            var s = new ePayInterfaceSettings();

            //mandatory values
            s.IP = dictionary["ePay.Communication.IP"];
            // Parsing as ushort rejects anything outside 0..65535 before it is widened to int. For
            // example, "70000" throws OverflowException.
            s.Port = ushort.Parse(dictionary["ePay.Communication.Port"]);
            s.Timeout = int.Parse(dictionary["ePay.Communication.Timeout"]);

            //optional values
            string tmp;
            // ResolveWaitingVoiceAuthorisation, VerboseLogging and CommTrace have no dictionary
            // key here, so they always stay at their defaults when built this way.
            if (dictionary.TryGetValue("ePay.Resolve.WaitingConfirmation", out tmp))
            {
                s.ResolveWaitingConfirmation = bool.Parse(tmp);
            }
            if (dictionary.TryGetValue("ePay.Resolve.WaitingCompletion", out tmp))
            {
                s.ResolveWaitingCompletion = bool.Parse(tmp);
            }
            if (dictionary.TryGetValue("ePay.Resolve.AllowDuringTransaction", out tmp))
            {
                s.AllowResolvingDuringTransaction = bool.Parse(tmp);
            }
            if (dictionary.TryGetValue("ePay.Communication.ConnectTimeout", out tmp))
            {
                s.ConnectTimeout = int.Parse(tmp);
            }
            return s;
        }

        /// <summary>
        /// When true, additional information such as "COMM-TRACE" are logged. Default is false.
        /// </summary>
        public bool VerboseLogging { get; set; }

        /// <summary>
        /// When true, all request and response data are logged as the data is written to or from the TCP-channel. Default is false.
        /// </summary>
        public bool CommTrace { get; set; }

        public override string ToString()
        {
            // The placeholder indices are out of order on purpose. ConnectTimeout is the seventh
            // argument, {6}, but it is printed right after the timeout.
            return string.Format("Terminal {0}:{1}, timeout {2} ms, connectTimeout {6} ms. ResolveWaitingConfirmation: {3}, ResolveWaitingCompletion: {4}, AllowResolvingDuringTransaction: {5}", IP, Port, Timeout, ResolveWaitingConfirmation, ResolveWaitingCompletion, AllowResolvingDuringTransaction, ConnectTimeout);
        }
        /// <summary>
        /// The defaults are port 6666 on the local host, a 40000 ms response timeout and a 5000 ms
        /// connect timeout. All resolving flags are off.
        /// </summary>
        public ePayInterfaceSettings()
        {
            Port = 6666; //default port
            IP = "127.0.0.1";
            Timeout = 40000; //40 seconds
            ConnectTimeout = 5000; //5 seconds
            ResolveWaitingCompletion = false; //yes default is NO
            ResolveWaitingConfirmation = false; //yes default is NO
            AllowResolvingDuringTransaction = false; //yes default is NO

            // ActiveTab starts as an empty string rather than null, so readers can use it without
            // a null check.
            ActiveTab = "";
            PreConnectCallback = null;
        }
    }
}
