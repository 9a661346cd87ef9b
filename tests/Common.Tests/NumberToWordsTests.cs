/*
 * Pins the Slovene wording of ToWords, including its double spaces and the cents suffix. The
 * suffix appears as 00/100 for two million but is left off for zero, and EUR is used unless
 * another currency code is passed.
 */
using miteRen.Common.Helpers;

namespace Common.Tests;

/// <summary>The amount in words printed on cash book entries.</summary>
public class NumberToWordsTests
{
    [Theory]
    [InlineData(0, "nič EUR")]
    [InlineData(1234.56, "tisoč dvesto štiriintrideset  EUR 56/100")]
    [InlineData(2000000, "dvamilijona  EUR 00/100")]
    [InlineData(2000000000, "dvemilijardi  EUR 00/100")]
    [InlineData(-5.5, "minus  pet EUR 50/100")]
    public void Amounts_are_spelled_in_slovene(decimal amount, string expected)
        => Assert.Equal(expected, NumberToWordsHelper.ToWords(amount));

    [Fact]
    public void The_currency_can_be_named()
        => Assert.Equal("nič HRK", NumberToWordsHelper.ToWords(0, "HRK"));
}
