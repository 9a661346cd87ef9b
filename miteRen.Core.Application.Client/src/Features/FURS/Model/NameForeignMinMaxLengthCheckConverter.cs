namespace miteRen.Core.Application.Client.Features.FURS.Model;

/// <summary>
/// NameForeign must have 1 to 1000 characters.
/// </summary>
internal class NameForeignMinMaxLengthCheckConverter() : MinMaxLengthCheckConverter(1, 1000, "NameForeign");
