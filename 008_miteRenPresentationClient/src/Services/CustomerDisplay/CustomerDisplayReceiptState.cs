using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using miteRen.Client.Services.PosDisplay.Contracts;
using miteRen.Client.Services.PosDisplay.Screens;
using miteRen.Common.Models.ESCPos;
using miteRen.Device.Common.Services.PosDisplay.Screens;

namespace miteRen.Presentation.Client.Services.CustomerDisplay;

/// <summary>
/// The receipt moves through Active, then PaymentFinishing, then Completed.
/// </summary>
public enum CustomerDisplayReceiptState
{
	Active,
	PaymentFinishing,
	Completed,
}
