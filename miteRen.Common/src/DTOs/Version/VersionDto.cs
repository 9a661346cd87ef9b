namespace miteRen.Common.DTOs.Version;

/// <summary>
/// A client or server version in the form Year.Month.Day.Sequence.
/// </summary>
public class VersionDto
{
    public int Year { get; set; }
    public int Month { get; set; }
    public int Day { get; set; }
    public int Sequence { get; set; }

    public VersionDto()
    {
    }

    /// <summary>
    /// Reads "Year.Month.Day.Sequence"; missing or unreadable parts stay 0.
    /// </summary>
    public VersionDto(string version)
    {
        var parts = (version ?? string.Empty).Split('.');
        int Part(int i) => i < parts.Length && int.TryParse(parts[i], out var v) ? v : 0;
        Year = Part(0);
        Month = Part(1);
        Day = Part(2);
        Sequence = Part(3);
    }

    public override string ToString() => $"{Year}.{Month}.{Day}.{Sequence}";
}
