using System;

namespace Dratetia.ePay
{
    /// <summary>
    /// Event args for CommTrace event. This event is only raised when ePayIterfaceSettings.CommTrace is true.
    /// </summary>
    public class CommTraceEventArgs : EventArgs
    {
        /// <summary>
        /// Message sent through the network. This is unmodified data that is read from or writen to TCP connection.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// True when sending message to ePay device. False when message was received.
        /// </summary>
        public bool SentToDevice { get; private set; }

        /// <summary>
        /// The outbound flag becomes SentToDevice. False means the data was received from the
        /// device.
        /// </summary>
        public CommTraceEventArgs(string msg, bool outbound)
        {
            Message = msg;
            SentToDevice = outbound;
        }
    }
}
