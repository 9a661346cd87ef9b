namespace miteRen.Core.Application.Client.Features.FURS.Model;

/// <summary>
/// ProtectedID (the ZOI) must have exactly 32 characters.
/// </summary>
internal class ProtectedIdMinMaxLengthCheckConverter() : MinMaxLengthCheckConverter(32, 32, "ProtectedID");
