/*
 * Checks TaxNumberHelper. IsTaxNumber accepts a number when its digit count fits the country, and
 * for Slovenia a prefix and spaces around eight digits still pass. The country-specific checks
 * also verify the check digit, so letters, wrong lengths and a changed last digit all fail.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;

namespace Common.Tests;

/// <summary>Tax number checks used when a customer is searched or added.</summary>
public class TaxNumberTests
{
    [Theory]
    [InlineData("SI 5022 3054", Country.Slovenia, true)]
    [InlineData("5022305", Country.Slovenia, false)]
    [InlineData("94577403194", Country.Croatia, true)]
    [InlineData("50223054", Country.Croatia, false)]
    [InlineData("50223054", Country.BosniaHerzegovina, false)]
    [InlineData("  ", Country.Slovenia, false)]
    public void IsTaxNumber_counts_the_digits_the_country_uses(string input, Country country, bool expected)
        => Assert.Equal(expected, TaxNumberHelper.IsTaxNumber(input, country));

    [Theory]
    [InlineData("50223054", true)]
    [InlineData("50223053", false)]
    [InlineData("5022305A", false)]
    [InlineData("502230541", false)]
    public void Slovenian_check_digit_is_verified(string number, bool expected)
        => Assert.Equal(expected, TaxNumberHelper.IsSlovenianTax(number));

    [Theory]
    [InlineData("94577403194", true)]
    [InlineData("94577403195", false)]
    [InlineData("9457740319", false)]
    public void Croatian_check_digit_is_verified(string number, bool expected)
        => Assert.Equal(expected, TaxNumberHelper.IsCroatianTax(number));
}
