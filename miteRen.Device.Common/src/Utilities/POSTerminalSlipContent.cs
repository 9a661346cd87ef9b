/*
 * Pairs a parsed terminal response, if any, with slip text.
 */
using System.Text.Json;

using miteRen.Device.Common.Model;

namespace miteRen.Device.Common.Utilities;

public sealed record POSTerminalSlipContent(POSTerminalResponse Response,
									 string Text)
{
}
