/*
 * Extends the legal person search record with display text, an update from a BusinessDirectoryDto
 * lookup and a field-by-field comparison. UpdateLegalPerson copies the looked-up values over the
 * current ones and marks ResponseType as VPI, which changes what DisplayName and ToString print.
 * DisplayName gives a short label, while ToString builds a longer one-line summary whose parts
 * depend on which fields are filled. IsEqual compares the raw strings exactly, unlike the
 * inherited Equals, which trims and joins fields.
 */
using miteRen.Common.Enumerations;
using System;
using System.Linq;
using System.Text.Json.Serialization;

namespace miteRen.Common.DTOs
{
    public class LegalPersonInfoDto : LegalPersonSearchDto
    {
        /// <summary>
        /// Serialized in JSON by enum name rather than number; a new record starts as New.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public LegalPersonSelectionType SelectionType { get; set; } = LegalPersonSelectionType.New;
        public bool SaveToCodeTable { get; set; } = true;
        public string DisplayName
        {
            get
            {
                // Records from a VPI lookup show the bare name; any other response type gets an
                // "(Id) " prefix, e.g. Id "42" and Name "Alfa" give "(42) Alfa".
                string name =
                    this.ResponseType == LegalPersonResponse.VPI ? this.Name
                    : "(" + this.Id + ") " + this.Name;

                // Caps the label at 60 characters: a 75-character name keeps its first 57 and
                // gains "...", giving exactly 60; names of 60 or fewer pass unchanged.
                return
                    name.Length > 60
                        ? name[..57] + "..."
                        : name;
            }
        }
        public string DisplayAddress => this.GetAddressRow();

        /// <summary>
        /// Updates LegalPerson.Name, .Address, .VATNumber, .PostCode, .City, .CountryCode,
        /// .EMail (type 4), .GSM (type 6), .PhoneNumber (type 1), and .ResponseType.
        /// </summary>
        public void UpdateLegalPerson(BusinessDirectoryDto VPILegalPerson)
        {
            // PostalCode is read as postal code and city separated by a space; a null PostalCode
            // gives an empty array, so both PostCode and City keep their current values.
            string[] postAndCity =
                VPILegalPerson.PostalCode?.Split(' ') ?? [];

            // Each source value replaces the current one only when it is not null, so a partial
            // lookup keeps existing data.
            Name = VPILegalPerson.ShortName ?? Name;
            Address = VPILegalPerson.Address ?? Address;
            VatNumber = VPILegalPerson.TaxNumber ?? VatNumber;
            RegistrationNumber = VPILegalPerson.CompanyRegistrationNumber ?? RegistrationNumber;
            // Only the first two space-separated tokens are used: "1000 Ljubljana" sets PostCode
            // "1000" and City "Ljubljana", and a single token updates PostCode only.
            PostCode = postAndCity.Length > 0 ? postAndCity[0] : PostCode;
            City = postAndCity.Length > 1 ? postAndCity[1] : City;
            // A null, empty or "0" country code is ignored and the current CountryCode stays.
            CountryCode =
                VPILegalPerson.CountryCode != null && !string.IsNullOrEmpty(VPILegalPerson.CountryCode) && VPILegalPerson.CountryCode.ToString() != "0"
                    ? VPILegalPerson.CountryCode?.ToString() ?? CountryCode
                    : CountryCode;
            // The first contact whose Type equals the VPIContactType value is taken; a missing
            // list or no match keeps the current value.
            EMail = VPILegalPerson.ContactList?.FirstOrDefault(f => f.Type == (int)VPIContactType.Email)?.Contact ?? EMail;
            GSM = VPILegalPerson.ContactList?.FirstOrDefault(f => f.Type == (int)VPIContactType.GSM)?.Contact ?? GSM;
            PhoneNumber = VPILegalPerson.ContactList?.FirstOrDefault(f => f.Type == (int)VPIContactType.Phone)?.Contact ?? PhoneNumber;
            // Set last and unconditionally, so afterwards DisplayName drops the Id prefix even if
            // no field changed.
            ResponseType = LegalPersonResponse.VPI;
        }
        /// <param name="legalPerson">instance, ki se primerja</param>
        /// <returns>TRUE ce je vse vsebinsko enako, drugace FALSE</returns>
        public bool IsEqual(LegalPersonInfoDto legalPerson)
        {
            // Uses exact, case-sensitive string comparison with no trimming. Only TypeId is
            // null-normalized; any other field that is null on this instance throws
            // NullReferenceException, and a null argument throws too. Id, ResponseType,
            // SelectionType and SaveToCodeTable are not compared.
            if (!this.Name.Equals(legalPerson.Name) ||
                !this.Address.Equals(legalPerson.Address) ||
                !this.StreetNumber.Equals(legalPerson.StreetNumber) ||
                !this.PostCode.Equals(legalPerson.PostCode) ||
                !this.City.Equals(legalPerson.City) ||
                !this.CountryCode.Equals(legalPerson.CountryCode) ||
                !(this.TypeId ?? string.Empty).Equals(legalPerson.TypeId ?? string.Empty) ||
                !this.PhoneNumber.Equals(legalPerson.PhoneNumber) ||
                !this.GSM.Equals(legalPerson.GSM) ||
                !this.EMail.Equals(legalPerson.EMail) ||
                !this.VatNumber.Equals(legalPerson.VatNumber) ||
                !this.RegistrationNumber.Equals(legalPerson.RegistrationNumber) ||
                !this.VATLiability.Equals(legalPerson.VATLiability))
            {
                return false;
            }
            return true;
        }
        public override string ToString()
        {
            // The "(Id) " prefix is omitted only when ResponseType is NotFound, so a VPI record
            // shows its Id here although DisplayName hides it.
            string id = this.ResponseType == LegalPersonResponse.NotFound ? "" : "(" + this.Id + ") ";

            // Without a Name the result is empty whatever else is filled; the nested checks then
            // add address, postal and city parts only when present.
            if (!string.IsNullOrEmpty(this.Name))
            {
                // Trimming first makes a whitespace-only Address count as missing, and the address
                // is trimmed again in every output.
                if (!string.IsNullOrEmpty(this.Address?.Trim()))
                {
                    if (!string.IsNullOrEmpty(this.StreetNumber))
                    {
                        if (!string.IsNullOrEmpty(this.PostCode))
                        {
                            if (!string.IsNullOrEmpty(this.City))
                            {
                                // The VAT number is appended only when it is non-empty and
                                // VATLiability is Yes. Example: Id 42, Name Alfa, Address Main St,
                                // StreetNumber 5, PostCode 1000, City Ljubljana, VAT SI123 and
                                // liability Yes give "(42) Alfa, Main St 5, 1000 Ljubljana,
                                // SI123".
                                if (!string.IsNullOrEmpty(this.VatNumber) && this.VATLiability == VATLiability.Yes)
                                    return $"{id}{this.Name}, {this.Address.Trim()} {this.StreetNumber.Trim()}, {this.PostCode} {this.City}, {this.VatNumber}";
                                else
                                    return $"{id}{this.Name}, {this.Address.Trim()} {this.StreetNumber.Trim()}, {this.PostCode} {this.City}";
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(this.VatNumber) && this.VATLiability == VATLiability.Yes)
                                    return $"{id}{this.Name}, {this.Address.Trim()} {this.StreetNumber.Trim()}, {this.PostCode}, {this.VatNumber}";
                                else
                                    return $"{id}{this.Name}, {this.Address.Trim()} {this.StreetNumber.Trim()}, {this.PostCode}";
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(this.VatNumber) && this.VATLiability == VATLiability.Yes)
                                return $"{id}{this.Name}, {this.Address.Trim()} {this.StreetNumber.Trim()}, {this.VatNumber}";
                            else
                                return $"{id}{this.Name}, {this.Address.Trim()} {this.StreetNumber.Trim()}";
                        }
                    }//ulica in hisna stevilka
                    else
                    {
                        //ulica ima linije po presledku polne da je v self.Address vse
                        if (!string.IsNullOrEmpty(this.PostCode))
                        {
                            if (!string.IsNullOrEmpty(this.City))
                            {
                                if (!string.IsNullOrEmpty(this.VatNumber) && this.VATLiability == VATLiability.Yes)
                                    return $"{id}{this.Name}, {this.Address.Trim()}, {this.PostCode} {this.City}, {this.VatNumber}";
                                else
                                    return $"{id}{this.Name}, {this.Address.Trim()}, {this.PostCode} {this.City}";
                            }
                            else
                            {
                                return $"{id}{this.Name}, {this.Address.Trim()}, {this.PostCode}";
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(this.VatNumber) && this.VATLiability == VATLiability.Yes)
                                return $"{id}{this.Name}, {this.Address.Trim()}, {this.VatNumber}";
                            else
                                return $"{id}{this.Name}, {this.Address.Trim()}";
                        }
                    }
                }
                else
                {
                    // With no address, only postal code, city or VAT number can follow the name.
                    if (!string.IsNullOrEmpty(this.PostCode))
                    {
                        if (!string.IsNullOrEmpty(this.City))
                        {
                            return $"{id}{this.Name}, {this.PostCode} {this.City}";
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(this.VatNumber) && this.VATLiability == VATLiability.Yes)
                                return $"{id}{this.Name}, {this.PostCode}, {this.VatNumber}";
                            else
                                return id + this.Name + ", " + this.PostCode;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(this.VatNumber) && this.VATLiability == VATLiability.Yes)
                            return id + this.Name + ", " + this.VatNumber;
                        else
                            return id + this.Name;
                    }
                }
            }
            return string.Empty;
        }

    }
}
