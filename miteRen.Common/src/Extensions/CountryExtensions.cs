/*
 * Reads country codes, languages and culture ids from the CountryConstants tables, and maps a code
 * string back to a Country by scanning the code table.
 */
using System.Linq;
using miteRen.Common.Constants;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;

namespace miteRen.Common.Extensions
{
    public static class CountryExtensions
    {
        public static string GetCode(this Country country)
        {
            return CountryConstants.CountryCodes[country];
        }

        public static Language GetLanguage(this Country country)
        {
            return CountryConstants.CountryLanguages[country];
        }

        public static string GetCultureId(this Language language)
        {
            return CountryConstants.LanguageCultureIds[language];
        }

        /// <summary>
        /// The Country receiver is ignored, and when no entry matches the code, FirstOrDefault
        /// yields a default pair, so the enum's zero value is returned.
        /// </summary>
        public static Country GetByStringCode(this Country _, string stringCode)
        {
            return CountryConstants.CountryCodes.FirstOrDefault(x => x.Value == stringCode).Key;
        }
    }
}
