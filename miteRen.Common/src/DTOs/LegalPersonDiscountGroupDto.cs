namespace miteRen.Common.DTOs;

/// <summary>
/// A discount group a legal person (or a delivery note) can be put in; ToString gives "(Id) Name".
/// </summary>
public class LegalPersonDiscountGroupDto
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;

    public override string ToString() => "(" + Id + ") " + Name;
}
