namespace miteRen.Core.Application.Client.Features.FURS.Model;

/// <summary>
/// ElectronicDeviceID must have 1 to 20 characters.
/// </summary>
internal class ElectronicDeviceIdMinMaxLengthCheckConverter() : MinMaxLengthCheckConverter(1, 20, "ElectronicDeviceID");
