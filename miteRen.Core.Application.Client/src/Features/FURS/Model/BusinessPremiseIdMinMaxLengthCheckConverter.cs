namespace miteRen.Core.Application.Client.Features.FURS.Model;

/// <summary>
/// BusinessPremiseID must have 1 to 20 characters.
/// </summary>
internal class BusinessPremiseIdMinMaxLengthCheckConverter() : MinMaxLengthCheckConverter(1, 20, "BusinessPremiseID");
