/*
 * Adds a lookup response type to the legal person data and gives it text and equality that ignore
 * surrounding spaces. GetAddressRow and ToString both join address with street number and postal
 * code with city, dropping empty parts and their commas. Equals and GetHashCode work from the same
 * trimmed, joined values, so records that split the address differently but read the same compare
 * equal and hash alike.
 */
using miteRen.Common.Enumerations;

using System;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;

namespace miteRen.Common.DTOs
{
    public class LegalPersonSearchDto : LegalPersonDto
    {
        /// <summary>
        /// Serialized by enum name; a new record starts as NotFound.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public LegalPersonResponse ResponseType { get; set; } = LegalPersonResponse.NotFound;
        public string GetAddressRow()
        {
            // String concatenation treats null as empty, so null fields need no checks here.
            // Example: Address "Main St" with StreetNumber "" gives "Main St".
            string addressPart = (Address + " " + StreetNumber).Trim();
            string cityPart = (PostCode + " " + City).Trim();

            StringBuilder result = new StringBuilder();
            result.Append(addressPart);

            if (!string.IsNullOrEmpty(cityPart))
            {
                // The ", " separator is added only when both parts exist: an empty address with
                // PostCode "1000" and City "Ljubljana" yields "1000 Ljubljana", not ", 1000
                // Ljubljana".
                if (result.Length > 0)
                {
                    result.Append(", ");
                    result.Append(cityPart);
                }
                else
                {
                    result.Append(cityPart);
                }
            }

            return result.ToString();
        }
        public override string ToString()
        {
            // Name must not be null, since Trim is called on it; Address, StreetNumber, PostCode
            // and City are trimmed the same way. A blank name gives an empty string.
            if (!string.IsNullOrEmpty(Name.Trim()))
            {
                string addressPart = (Address.Trim() + " " + StreetNumber.Trim()).Trim();
                string cityPart = (PostCode.Trim() + " " + City.Trim()).Trim();

                StringBuilder result = new StringBuilder(Name.Trim());

                if (!string.IsNullOrEmpty(addressPart))
                {
                    result.Append((", " + addressPart).Trim());
                }

                if (!string.IsNullOrEmpty(cityPart))
                {
                    result.Append((", " + cityPart).Trim());
                }

                // The VAT number is labeled in Slovenian and added whenever non-empty, without the
                // VATLiability check that the LegalPersonInfoDto override applies.
                if (!string.IsNullOrEmpty(VatNumber))
                {
                    result.Append((", Davčna številka " + VatNumber?.Trim()).Trim());
                }

                return result.ToString();
            }
            return string.Empty;
        }

        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                // Requires an exact runtime type of LegalPersonDto or LegalPersonSearchDto;
                // instances of other derived types, and null, return false.
                if (obj.GetType() == typeof(LegalPersonDto) || obj.GetType() == typeof(LegalPersonSearchDto))
                {
                    LegalPersonDto other;
                    string thisAddress;
                    string otherAddress;
                    string thisPostAndCity;
                    string otherPostAndCity;
                    // Both branches compare the same fields; only the cast differs.
                    if (obj.GetType() == typeof(LegalPersonDto))
                    {
                        other = (LegalPersonDto) obj;
                        // Address and street number are joined before comparing, so "Main St" with
                        // "5" equals "Main St 5" with an empty street number; the same holds for
                        // postal code and city.
                        thisAddress = (this.Address + " " + this.StreetNumber).Trim();
                        otherAddress = (other.Address + " " + other.StreetNumber).Trim();
                        thisPostAndCity = (this.PostCode + " " + this.City).Trim();
                        otherPostAndCity = (other.PostCode + " " + other.City).Trim();
                        // Comparisons are case-sensitive; Id, ResponseType, CountryCode, TypeId
                        // and RegistrationNumber are not compared. Name, VatNumber, EMail,
                        // PhoneNumber and GSM must be non-null on both sides, since Trim is called
                        // on them.
                        return
                            this.Name.Trim().Equals(other.Name.Trim()) &&
                            thisAddress.Equals(otherAddress) &&
                            thisPostAndCity.Equals(otherPostAndCity) &&
                            this.VatNumber.Trim().Equals(other.VatNumber.Trim()) &&
                            this.VATLiability == other.VATLiability &&
                            this.EMail.Trim().Equals(other.EMail.Trim()) &&
                            this.PhoneNumber.Trim().Equals(other.PhoneNumber.Trim()) &&
                            this.GSM.Trim().Equals(other.GSM.Trim());
                    }

                    LegalPersonSearchDto otherSearchDto = (LegalPersonSearchDto) obj;
                    thisAddress = (this.Address + " " + this.StreetNumber).Trim();
                    otherAddress = (otherSearchDto.Address + " " + otherSearchDto.StreetNumber).Trim();
                    thisPostAndCity = (this.PostCode + " " + this.City).Trim();
                    otherPostAndCity = (otherSearchDto.PostCode + " " + otherSearchDto.City).Trim();
                    return
                        this.Name.Trim().Equals(otherSearchDto.Name.Trim()) &&
                        thisAddress.Equals(otherAddress) &&
                        thisPostAndCity.Equals(otherPostAndCity) &&
                        this.VatNumber.Trim().Equals(otherSearchDto.VatNumber.Trim()) &&
                        this.VATLiability == otherSearchDto.VATLiability &&
                        this.EMail.Trim().Equals(otherSearchDto.EMail.Trim()) &&
                        this.PhoneNumber.Trim().Equals(otherSearchDto.PhoneNumber.Trim()) &&
                        this.GSM.Trim().Equals(otherSearchDto.GSM.Trim());
                }
            }
            return false;
        }
        /// <summary>
        /// Hashes the same trimmed and joined fields that Equals above compares.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(
                Name?.Trim(),
                (Address + " " + StreetNumber).Trim(),
                (PostCode + " " + City).Trim(),
                VatNumber?.Trim(),
                VATLiability,
                EMail?.Trim(),
                PhoneNumber?.Trim(),
                GSM?.Trim());
        }
    }
}
