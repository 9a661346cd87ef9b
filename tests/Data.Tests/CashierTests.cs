/*
 * Checks that a cashier's password and PIN are each compared against their own stored hash, with
 * the input matched case-sensitively, and that a missing or upper-case stored hash never matches.
 */
using miteRen.Core.Domain.Client.Entities;

namespace Data.Tests;

public class CashierTests
{
    // SHA-256 of "1234" and of "Geslo!1", as lower-case hex.
    private const string Hash1234 = "03ac674216f3e15c761ee1a5e255f067953623c8b388b4459e13f978d7c846f4";
    private const string HashGeslo = "1e0f162913b2399a41e0000d0e8586d1c0a66009a3615195d4a6e115d76a58d4";

    [Fact]
    public void PasswordAndPinAreCheckedAgainstTheirOwnStoredHash()
    {
        var cashier = new Cashier { Id = "1", Password = HashGeslo, Pin = Hash1234 };

        Assert.True(cashier.IsSamePassword("Geslo!1"));
        Assert.True(cashier.IsSamePin("1234"));
        Assert.False(cashier.IsSamePassword("geslo!1"));
        Assert.False(cashier.IsSamePin("1235"));
        // The PIN's text does not satisfy the password check, so each field is compared only with
        // its own hash.
        Assert.False(cashier.IsSamePassword("1234"));
        Assert.False(cashier.IsSamePin("Geslo!1"));
    }

    [Fact]
    public void MissingOrDifferentlyWrittenHashNeverMatches()
    {
        Assert.False(new Cashier { Pin = null }.IsSamePin("1234"));
        Assert.False(new Cashier { Password = null }.IsSamePassword(""));
        // The stored text is compared exactly as written, so the same hash in upper-case hex
        // fails.
        Assert.False(new Cashier { Pin = Hash1234.ToUpperInvariant() }.IsSamePin("1234"));
    }
}
