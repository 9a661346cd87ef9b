/*
 * Holds window placement settings: optional anchor and size values that are null unless set, a
 * State string defaulting to "Restored", and Kiosk defaulting to true.
 */
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using MediatR;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;

public class UpdateWindowConfigCommand : IRequest<Result<bool>>
{
  public double? AnchorX { get; set; }
  public double? AnchorY { get; set; }
  public double? Width { get; set; }
  public double? Height { get; set; }
  public string State { get; set; } = "Restored";
  public bool Kiosk { get; set; } = true;
}
