namespace miteRen.Common.DTOs;

/// <summary>
/// A country of the code table: its code, name, abbreviation and whether it is in the EU.
/// </summary>
public class CountryDto
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Abbreviation { get; set; } = string.Empty;
    public bool EU { get; set; }
}
