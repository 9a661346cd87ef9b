/*
 * Holds a keypad entry as text and reads or writes it as an integer or a decimal, using the
 * current culture for formatting.
 */
using System.Globalization;

namespace miteRen.Common.UI.Shared.Model;

public class NumericKeyPadValue(int numberOfDecimals)
{
    private readonly int numberOfDecimals = numberOfDecimals;

    private string TextValue { get; set; }

    public string ValueAsText
    {
        get => TextValue;
        set => TextValue = value;
    }

    public int? ValueAsInteger
    {
       // Empty text gives null, and unparsable text gives 0.
       get => string.IsNullOrEmpty(TextValue) ? null : int.TryParse(TextValue, NumberStyles.Number, CultureInfo.CurrentCulture, out var val) ? val : 0;
        set => TextValue = value.HasValue ? value.Value.ToString("N0") : null;
    }

    public decimal? ValueAsDecimal
    {
        get => string.IsNullOrEmpty(TextValue) ? null : decimal.TryParse(TextValue, out var val) ? val : 0;
        // With two decimals, 12.5 is stored as "12.50" in a culture that uses a dot.
        set => TextValue = value.HasValue ? value.Value.ToString($"n{numberOfDecimals}") : null;
    }
} 
