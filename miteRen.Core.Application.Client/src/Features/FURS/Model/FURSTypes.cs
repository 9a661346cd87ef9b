/*
 * Plain classes that System.Text.Json maps to and from named JSON properties for a token header, a
 * software supplier, a message header and an error. Defaults are set so that a new object
 * serializes without nulls, except for the supplier's foreign name.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model
{
    public class TokenHeader
    {
        [JsonPropertyName("serial")]
        public long Serial { get; set; }

        /// <summary>
        /// Defaults to RS256 unless it is overwritten.
        /// </summary>
        [JsonPropertyName("alg")]
        public string Alg { get; set; } = "RS256";

        [JsonPropertyName("subject_name")]
        public string SubjectName { get; set; } = string.Empty;

        [JsonPropertyName("issuer_name")]
        public string IssuerName { get; set; } = string.Empty;
    }

    public class SoftwareSupplier
    {
        /// <summary>
        /// WhenWritingNull leaves it out while it is null, which is the default; a set value goes
        /// through the length converter.
        /// </summary>
        [JsonPropertyName("NameForeign"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(NameForeignMinMaxLengthCheckConverter))]
        public string NameForeign { get; set; }

        /// <summary>
        /// The default is an empty string, so WhenWritingNull drops the property only when the
        /// caller sets it to null. An unset value is still written as "".
        /// </summary>
        [JsonPropertyName("TaxNumber"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string TaxNumber { get; set; } = string.Empty;
    }

    public class Header
    {
        /// <summary>
        /// System.Text.Json writes a DateTime in ISO 8601 form, and the offset depends on its Kind:
        /// a Utc value ends in Z and an Unspecified one carries no offset.
        /// </summary>
        [JsonPropertyName("DateTime")]
        public DateTime DateTime { get; set; }        
        
        [JsonPropertyName("MessageID")]
        public string MessageId { get; set; } = string.Empty;
    }

    public class ErrorType
    {
        /// <summary>
        /// As with TaxNumber, both error fields start as empty strings, so they are left out only
        /// after being set to null.
        /// </summary>
        [JsonPropertyName("ErrorCode"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ErrorCode { get; set; } = string.Empty;

        [JsonPropertyName("ErrorMessage"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ErrorMessage { get; set; } = string.Empty;
    }
}
