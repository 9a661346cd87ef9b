/*
 * Carries a country's code, name and abbreviation, plus the boolean EU.
 */
namespace miteRen.Common.DTOs;

public class CountryDto
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Abbreviation { get; set; } = string.Empty;
    public bool EU { get; set; }
}
