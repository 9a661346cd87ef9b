/*
 * JSON models for a terminal message header and a transaction ID.
 */
using System.Text.Json.Serialization;

namespace miteRen.Common.Models.Lannezo
{
    public class MessageHeader
    {
        public string MessageCategory { get; set; } = string.Empty;

        public string MessageClass { get; set; } = string.Empty;

        public string MessageType { get; set; } = string.Empty;

        public string POIID { get; set; } = string.Empty;

        public string ProtocolVersion { get; set; } = string.Empty;

        public string SaleID { get; set; } = string.Empty;

        public string ServiceID { get; set; } = string.Empty;
    }

    public class POITransactionID
    {
        /// <summary>
        /// On the wire the property is named "TransactionID", while the C# name is TransactionId.
        /// All other properties keep their declared names.
        /// </summary>
        [JsonPropertyName("TransactionID")]
        public string TransactionId { get; set; } = string.Empty;

        public string TimeStamp { get; set; } = string.Empty;
    }
}
