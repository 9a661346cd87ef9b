using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;

namespace miteRen.Common.Constants
{
    /// <summary>
    /// Provides constant values and configurations related to countries, including mappings for country codes, language
    /// support, and culture identifiers.
    /// </summary>
    internal class CountryConstants
    {
        /// <summary>
        /// Two-letter ISO codes. Each Country member needs an entry here and in CountryLanguages,
        /// or indexer lookups throw KeyNotFoundException.
        /// </summary>
        internal static readonly Dictionary<Country, string> CountryCodes = new()
        {
            { Country.Slovenia, "SI" },
            { Country.Croatia, "HR" },
            { Country.BosniaHerzegovina, "BA" },
            { Country.Montenegro, "ME" }
        };

        internal static readonly Dictionary<Country, Language> CountryLanguages = new()
        {
            { Country.Slovenia, Language.Slovenian },
            { Country.Croatia, Language.Croatian }
        };

        /// <summary>
        /// Includes English, which no country maps to.
        /// </summary>
        internal static readonly Dictionary<Language, string> LanguageCultureIds = new()
        {
            { Language.Slovenian, "sl-SI" },
            { Language.English, "en-US" },
            { Language.Croatian, "hr-HR" }
        };
    }
}
