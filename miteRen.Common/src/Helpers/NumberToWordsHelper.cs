/*
 * Spells out decimal amounts in Slovene words. The integer part is split into four three-digit
 * groups, Daj3 turns each group into words, and ToWords adds the group name in the grammatical
 * form that suits milijarda, milijon or tisoč. The currency name follows, then the cents as a
 * two-digit fraction over 100.
 */
using System;

namespace miteRen.Common.Helpers;

/**
 * Helper for converting numbers to human readable text (Slovene language)
 */
public static class NumberToWordsHelper
{
    #region [ToWords]

    /// <summary>
    /// Unit words for 1 to 9, indexed by the digit minus one.
    /// </summary>
    private static readonly string[] Dig = ["ena", "dva", "tri", "štiri", "pet", "šest", "sedem", "osem", "devet"];

    /// <summary>
    /// Spells 0 to 999: the hundreds word with a trailing space, then units before tens joined by
    /// in, and teens with najst; 0 yields an empty string. For 342 it returns tristo followed by
    /// dvainštirideset with a trailing space.
    /// </summary>
    private static string Daj3(int x)
    {
        string g;
        if (x / 100 > 0)
        {
            g = (x / 100) switch
            {
                1 => "sto ",
                2 => "dvesto ",
                3 => "tristo ",
                4 => "štiristo ",
                5 => "petsto ",
                6 => "šeststo ",
                7 => "sedemsto ",
                8 => "osemsto ",
                9 => "devetsto ",
                _ => ""
            };
        }
        else
        {
            g = "";
        }

        x %= 100;
        if (x == 0)
        {
            return g;
        }

        var d = x / 10;
        var e = x % 10;
        var desetice = "";
        if (d > 0)
        {
            desetice = d switch
            {
                1 => "deset",
                2 => "dvajset",
                3 => "trideset",
                4 => "štirideset",
                5 => "petdeset",
                6 => "šestdeset",
                7 => "sedemdeset",
                8 => "osemdeset",
                9 => "devetdeset",
                _ => ""
            };
        }

        if (e == 0)
        {
            return g + desetice;
        }
        else if (d == 0)
        {
            // A single 1 becomes en, so 101 gives sto en, which callers extend with suffixes such
            // as amilijarda.
            return e == 1 ? g + "en" : g + Dig[e - 1];
        }
        else if (d == 1)
        {
            // Teens: 11 is enajst, and 15 is Dig[4] plus najst, giving petnajst.
            return e == 1 ? g + "enajst" : g + Dig[e - 1] + "najst";
        }
        else
        {
            return g + Dig[e - 1] + "in" + desetice + " ";
        }
    }

    /// <summary>
    /// Amounts of 1,000,000,000,000 or more come back as plain digits; zero becomes nič plus the
    /// currency, which defaults to EUR when empty.
    /// </summary>
    public static string ToWords(decimal x, string sValuta = "")
    {
        if (String.IsNullOrEmpty(sValuta))
            sValuta = "EUR";

        if (x >= 1000000000000)
            return (x).ToString().ToString();

        if (x == 0M)
            return "nič " + sValuta;

        bool minus;
        if (x < 0)
        {
            minus = true;
            x = -x;
        }
        else
        {
            minus = false;
        }

        // Pads the integer part to 12 digits; for 1234567.89 this gives 000001234567, split into
        // the groups 0, 1, 234 and 567.
        string s = $"{(long)x:d}".PadLeft(12, '0');

        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == ' ')
            {
                s = s.Substring(0, i) + "0" + s.Substring(i + 1, s.Length - i - 1);
            }
        }

        int tg, sto, t0, t;
        tg = int.Parse(s.Substring(0, 3));
        sto = int.Parse(s.Substring(3, 3));
        t0 = int.Parse(s.Substring(6, 3));
        t = int.Parse(s.Substring(9, 3));
        s = "";


        if (tg > 0)
        {
            if (tg == 1)
                s = "milijarda";
            else
            {
                // The form depends on the group's last two digits: 1 adds amilijarda, 2 replaces
                // the final a of dva with e before milijardi, 3 and 4 take milijarde, and all
                // others take milijard.
                switch (tg % 100)
                {
                    case 1:
                        s = Daj3(tg) + "amilijarda";
                        break;
                    case 2:
                        string s1 = Daj3(tg);
                        s1 = s1.Substring(0, s1.Length - 1) + "e";
                        s = s1 + "milijardi";
                        break;
                    case 3:
                    case 4:
                        s = Daj3(tg) + "milijarde";
                        break;
                    default:
                        s = Daj3(tg) + "milijard";
                        break;
                }
            }

            s += " ";
        }

        // Lower groups are written only when something below the billions is non-zero.
        if ((sto + t0 + t) != 0)
        {
            if (sto > 0)
            {
                if (sto == 1)
                    s += "milijon";
                else
                {
                    // Millions follow the same last-two-digit rule and take milijon, milijona,
                    // milijone or milijonov.
                    switch (sto % 100)
                    {
                        case 1:
                            s = s + Daj3(sto) + "milijon";
                            break;
                        case 2:
                            s = s + Daj3(sto) + "milijona";
                            break;
                        case 3:
                        case 4:
                            s = s + Daj3(sto) + "milijone";
                            break;
                        default:
                            s = s + Daj3(sto) + "milijonov";
                            break;
                    }
                }

                s += " ";
            }

            if ((t0 + t) != 0)
            {
                if (t0 > 0)
                {
                    // Thousands keep one form: 1 is tisoč alone, and other groups put Daj3 in
                    // front, so 234 gives dvesto štiriintrideset tisoč.
                    if (t0 == 1)
                        s += "tisoč";
                    else
                    {
                        s = s + Daj3(t0) + "tisoč";
                    }
                }

                s += " ";
                if (t != 0)
                {
                    s += Daj3(t);
                }
            }
        }


        if (minus)
            s = "minus " + s;

        s = s + " " + sValuta;
        // Cents are the fraction times 100, rounded with the default round-half-to-even rule and
        // padded to two digits, so .05 gives 05/100; the 1234567.89 example ends in EUR 89/100.
        s = s + " " + LeftPadCh(Math.Round(((x - (long)x) * 100)).ToString(), '0', 2) + "/100";

        return s;
    }

    #endregion

    #region [Helper methods]

    private static string LeftPadCh(string str, char paddingChar, int length)
    {
        return new string(paddingChar, Math.Max(0, length - str.Length)) + str;
    }

    #endregion
}
