/*
 * Checks tax numbers. IsTaxNumber only counts digits per country, while the other two methods
 * verify the check digit of Slovenian and Croatian numbers.
 */
using System.Linq;
using miteRen.Common.Enumerations;

namespace miteRen.Common.Helpers
{
    public static class TaxNumberHelper
    {
        public static bool IsTaxNumber(string taxNumber, Country country)
        {
            if (string.IsNullOrWhiteSpace(taxNumber))
            {
                return false;
            }

            // Non-digits are dropped first, so "SI 1234 5678" counts 8 digits and passes for
            // Slovenia, and no checksum is computed here.
            var digits = new string(taxNumber.Where(char.IsDigit).ToArray());
            return country switch
            {
                Country.Slovenia => digits.Length == 8,
                Country.Croatia => digits.Length == 11,
                _ => false,
            };
        }

        public static bool IsSlovenianTax(string number)
        {
            if (number.Length != 8 || !number.All(char.IsDigit))
            {
                return false;
            }

            int[] weights = [8, 7, 6, 5, 4, 3, 2];

            // Example: for 1234567 the weighted sum is 112, 112 % 11 = 2 and mod = 9, so 12345679
            // is valid.
            int sum = 0;
            for (int i = 0; i < 7; i++)
            {
                sum += (number[i] - '0') * weights[i];
            }

            // A remainder of 0 gives mod 11, which maps to -1 and can never match a digit, so such
            // numbers are always rejected.
            var mod = 11 - (sum % 11);
            var checkDigit = mod switch
            {
                11 => -1,
                10 => 0,
                _ => mod
            };

            return checkDigit == number[7] - '0';
        }

        public static bool IsCroatianTax(this string number)
        {
            if (number.Length != 11 || !number.All(char.IsDigit))
            {
                return false;
            }

            // This is the ISO 7064 MOD 11,10 scheme, where the running value stays in 1..10 before
            // doubling. Ten zeros end at product 10, so the check digit is 1 and 00000000001
            // passes.
            int product = 10;
            for (int i = 0; i < 10; i++)
            {
                product = (product + (number[i] - '0')) % 10;
                if (product == 0)
                {
                    product = 10;
                }

                product = (product * 2) % 11;
            }

            var checkDigit = (11 - product) % 10;

            return checkDigit == number[10] - '0';
        }
    }
}
