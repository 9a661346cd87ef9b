using Dratetia.ePay.Messages;
using Dratetia.ePay.Messages.Async;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dratetia.ePay
{
    /// <summary>
    /// Raised when the terminal asks the register to confirm an amount. The handler can change the
    /// amount, cancel, or attach custom data.
    /// </summary>
    public class ConfirmAmountEventArgs : EventArgs
    {
        public ePayConfirmAmountReq Request { get; internal set; } = null;
        public int ConfirmedAmount { get; set; }
        public bool CancelTransaction { get; set; } 
        /// <summary>
        /// Rebuilt on every read as "key:value" pairs joined by commas, in dictionary order. An
        /// empty dictionary gives an empty string.
        /// </summary>
        public string CustomData
        {
            get
            {
                return string.Join(",", _dict.Select(kvp => kvp.Key.ToLower() + ":" + kvp.Value).ToArray());
            }
        }
        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made through it bypass the key
        /// lowercasing done by SetCustomData.
        /// </summary>
        public Dictionary<string, string> CustomDataDictionary
        {
            get
            {
                return _dict;
            }
        }

        private Dictionary<string, string> _dict = new Dictionary<string, string>();

        public ConfirmAmountEventArgs ()
        {
        }

        /// <summary>
        /// Sets custom data from a dictionary.
        /// </summary>
        /// <param name="customData">Dictionary of custom data.</param>
        public void SetCustomData(Dictionary<string, string> customData)
        {
            // A null dictionary is ignored. Each entry goes through the single-pair overload, so
            // keys are lowercased and later duplicates overwrite earlier ones.
            if (customData == null)
            {
                return;
            }

            foreach (var kv in customData)
                this.SetCustomData(kv.Key, kv.Value);
        }

        /// <summary>
        /// Adds additional security token customData. All data is returned to eCommerce with POS-Completion request. Custom data is in form "key:value" with multiple pairs separated by comma.
        /// </summary>
        /// <param name="customDataString">Custom data in format:
        ///  "key1:value1,key2:value2,...,keyN:valueN"
        /// </param>
        /// <exception cref="System.ArgumentException">Thrown if in an unacceptable format.</exception>
        public void SetCustomData(string customDataString)
        {
            if (string.IsNullOrEmpty(customDataString))
            {
                return;
            }

            // Pairs that were already added stay added if a later pair throws. For example,
            // "a:1,b" keeps a and then throws on b.
            foreach (var item in customDataString.Split(','))
            {
                // Splits at the first colon only, so values may contain colons. For example,
                // "k:x:y" gives key "k" and value "x:y".
                var entry = item.Split(new[] { ':' }, 2);
                if (entry.Length != 2)
                {
                    throw new ArgumentException("CustomData must be in format: Key1:Value1,Key2:Value2");
                }

                SetCustomData(entry[0], entry[1]);
            }
        }

        /// <summary>
        /// Adds additional security token customData. All data is returned to eCommerce with POS-Completion request. Data is saved in dictionary and keys are compared in case-insensitive manner.
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="data">Data</param>
        /// <exception cref="ArgumentNullException">Thrown when key is null or empty string.</exception>
        public void SetCustomData(string key, string data)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            // Lowercasing with the current culture gives case-insensitive keys. "Key" and "KEY"
            // end up in the same entry.
            key = key.ToLower();

            if (this.CustomDataDictionary.ContainsKey(key))
            {
                this.CustomDataDictionary[key] = data;
            }
            else
            {
                this.CustomDataDictionary.Add(key, data);
            }
        }

        /// <summary>
        /// Acquirer TID for support of multi-acquiring
        /// </summary>
        public String AcquirerTid { get; set; }

        /// <summary>
        /// Sets a value indicating if we are going to send confirm/cancel. ePayInterface only uses this internally if you are using EventBasedPaymentProcessor.
        /// </summary>
        public bool DontRespond { get; set; }
    }

    /// <summary>
    /// Wraps an unsolicited message from the terminal. The Asnyc spelling matches the interface
    /// name as it stands.
    /// </summary>
    public class AsyncMessageEventArgs : EventArgs
    {
        public IePayAsnycMessage Message { get; private set; }

        public AsyncMessageEventArgs(IePayAsnycMessage msg)
        {
            Message = msg;
        }
    }

    public class InfoMessageEventArgs : EventArgs
    {
        public ePayInfoMsg Message { get; private set; }

        public InfoMessageEventArgs(ePayInfoMsg msg)
        {
            Message = msg;
        }
    }
    
    public class CardReaderStatusEventArgs : EventArgs
    {
        public ePayCardReaderStatusMsg Message { get; private set; }

        public CardReaderStatusEventArgs(ePayCardReaderStatusMsg msg)
        {
            Message = msg;
        }
    }

    public class PinPadStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the sibling event args, this message has a public setter.
        /// </summary>
        public ePayPinPadStatusMsg Message { get; set; }

        public PinPadStatusEventArgs(ePayPinPadStatusMsg msg)
        {
            Message = msg;
        }
    }
}
