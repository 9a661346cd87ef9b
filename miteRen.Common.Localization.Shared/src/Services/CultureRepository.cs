/*
 * Exposes the configured cultures from one static list shared by every instance, either as DTOs
 * with native display names or as bare culture names.
 */
using miteRen.Common.Localization.Shared.DTO;
using miteRen.Common.Localization.Shared.Interfaces;
using System.Globalization;

namespace miteRen.Common.Localization.Shared.Services
{
    public class CultureRepository : ICultureRepository
    {
        /// <summary>
        /// Must be assigned before any method here is called, since each one projects it with
        /// Select.
        /// </summary>
        public static List<CultureInfo> Languages { get; set; }
        public CultureRepository()
        {

        }

        public List<CultureDto> GetCultureList()
        {
            List<CultureDto> availableCultureLanguages = new List<CultureDto>();
            List<CultureDto> cultureLanguageList = new List<CultureDto>();

            // DisplayName takes NativeName, e.g. de-DE gives Deutsch (Deutschland).
            cultureLanguageList.AddRange(Languages.Select(s => new CultureDto { Name = s.Name, DisplayName = s.NativeName }));

            return cultureLanguageList;
        }

        public List<string> GetCultureISOList()
        {
            List<string> availableCultureLanguages = new List<string>();
            List<string> cultureLanguageList = new List<string>();

            cultureLanguageList.AddRange(Languages.Select(s => s.Name));

            return cultureLanguageList;
        }
        /// <summary>
        /// Static so loaders can check the culture without an instance; returns names like en-US in
        /// list order.
        /// </summary>
        public static string[] GetLanguages()
        {
            List<string> languages = new List<string>();
            languages.AddRange(Languages.Select(s => s.Name));


            return languages.ToArray();

        }
    }
}
