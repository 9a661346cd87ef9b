/*
 * Checks a Slovenian VAT number: it removes spaces and every "SI", rejects two fixed numbers, then
 * verifies the mod-11 check digit.
 */
using System;
using System.Linq;

namespace miteRen.Common.Helpers
{
    public static class ValidationHelper
    {
        public static bool ValidateVATNumber(string vatNumber)
        {
            if(vatNumber.Trim() == "")
            {
                return false;
            }

            vatNumber = vatNumber.Trim().ToUpper().Replace(" ", "");
            vatNumber = vatNumber.Trim().ToUpper().Replace("SI", "");

            if (vatNumber == "" || vatNumber == "44444444" || vatNumber == "33333333")
            {
                return false;
            }

            // Weights 8..2 apply to the first seven digits. A result of 10 maps to 0, and 11 never
            // matches. For "SI 12345679" the sum is 112, 11 - 2 = 9, so the number is valid.
            var kontrolnaStevilka = 11 - vatNumber
                .Take(7)
                .Select((x, i) => ((int)char.GetNumericValue(x)) * (8 - i))
                .Sum() % 11;

            if (kontrolnaStevilka == 10)
            {
                kontrolnaStevilka = 0;
            }

            // Short-circuiting means an out-of-range number never reaches the vatNumber[7] index.
            return int.TryParse(vatNumber, out _) && Convert.ToInt32(vatNumber) > 10000000 && Convert.ToInt32(vatNumber) <= 99999999 && char.GetNumericValue(vatNumber[7]) == kontrolnaStevilka;
        }
    }
}
