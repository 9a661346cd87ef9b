/*
 * Maps a country code string back to its Country by exact, case-sensitive match on
 * CountryConstants.CountryCodes values, taking the first match.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Constants;
using System.Linq;

namespace miteRen.Common.Helpers
{
    public static class CountryHelper
    {
        public static Country GetByStringCode(string stringCode)
        {                              
                return CountryConstants.CountryCodes.Where(x => x.Value == stringCode).FirstOrDefault().Key;
        }
    }
}
