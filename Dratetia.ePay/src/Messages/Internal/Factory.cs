/*
 * Turns an incoming message line into a typed response object, chosen by the line's first three
 * characters. A static table maps each known code to a response class, with several codes sharing
 * one class; unknown codes fall back to ePayGenericResponse. The chosen class is created through
 * its parameterless constructor and decodes the whole line itself. If that throws, the error is
 * logged and the same line is decoded again as a generic response.
 */
using System;
using System.Collections.Generic;

using Dratetia.ePay.Messages.Async;

namespace Dratetia.ePay.Messages.Internal
{
    internal class Factory
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards. Add throws on a repeated
        /// key, so a duplicate code would make type initialisation fail and every Decode call
        /// throw.
        /// </summary>
        private static Dictionary<string, Type> _allTypes;

        static Factory()
        {
            _allTypes = new Dictionary<string, Type>();
            _allTypes.Add("001", typeof(ePayInfoMsg));
            _allTypes.Add("002", typeof(ePayErrorMsg));
            _allTypes.Add("003", typeof(ePayGetDeviceInfoRspMsg));
            _allTypes.Add("010", typeof(ePayTrRsp));
            _allTypes.Add("030", typeof(ePayTrConfirmRsp));
            _allTypes.Add("040", typeof(ePayCheckTerminalStateMsg));
            _allTypes.Add("041", typeof(ePayAuthenticateECRResponseMsg));
            _allTypes.Add("045", typeof(ePayPrintResponseMsg));
            _allTypes.Add("046", typeof(ePayPrintResponseMsg));
            _allTypes.Add("047", typeof(ePayGetTransactionDetailsResponseMsg));
            _allTypes.Add("048", typeof(ePayDirectPaymentInquiryResponseMsg));
            _allTypes.Add("051", typeof(ePayDailyClosingRsp));
            _allTypes.Add("055", typeof(ePayBatchReportResponseMsg));
            _allTypes.Add("056", typeof(ePayBatchReportResponseMsg));
            _allTypes.Add("060", typeof(ePayCRStateRsp));
            _allTypes.Add("062", typeof(ePayCardReaderStatusMsg));
            _allTypes.Add("065", typeof(ePayPinPadStatusMsg));
            _allTypes.Add("070", typeof(ePayConfirmAmountReq));
            _allTypes.Add("090", typeof(ePayFrmRsp));
            _allTypes.Add("091", typeof(ePayFrmRsp));
            _allTypes.Add("092", typeof(ePayFrmRsp));
            _allTypes.Add("093", typeof(ePayFrmRsp));
            _allTypes.Add("102", typeof(ePaySolnenorBalanceInquiryResponseMsg));
            _allTypes.Add("103", typeof(ePaySolnenorBalanceModifyResponseMsg));
            _allTypes.Add("104", typeof(ePaySolnenorResetCardResponseMsg));
            _allTypes.Add("105", typeof(ePayReadLoyaltyCardResponseMsg));
            _allTypes.Add("106", typeof(ePaySolnenorOverwriteResponseMsg));
            _allTypes.Add("115", typeof(ePayMokAccountQueryResponseMsg));
        }

        public static IePayResponse Decode(String msg)
        {
            // Null and empty input both raise ArgumentNullException; a line of one or two
            // characters raises ArgumentException.
            if (string.IsNullOrEmpty(msg))
            {
                throw new ArgumentNullException("msg");
            }
            else if (msg.Length < 3)
            {
                throw new ArgumentException("ePay message should be at least 3 characters long.", "msg");
            }

            // For example, a line starting with 040 yields ePayCheckTerminalStateMsg, while one
            // starting with 999 yields ePayGenericResponse.
            String msgCode = msg.Substring(0, 3);
            Type clazz;
            if (!_allTypes.TryGetValue(msgCode, out clazz))
            {
                clazz = typeof(ePayGenericResponse);
            }
            IePayResponse response = (IePayResponse)Activator.CreateInstance(clazz);
            try
            {
                response.Decode(msg);
                return response;
            }
            catch (Exception e)
            {
                // An exception thrown by the generic decode below is not caught and reaches the
                // caller.
                Logger.Error(nameof(ePayInterface), $"Failed to decode message to type {clazz}. Returning generic response", e);
                IePayResponse genericResponse = (IePayResponse)Activator.CreateInstance(typeof(ePayGenericResponse));
                genericResponse.Decode(msg);
                return genericResponse;
            }
        }
    }
}
