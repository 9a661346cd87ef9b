/*
 * Three receipt states: active, payment finishing and completed.
 */
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;

namespace miteRen.Presentation.Client.Services.CustomerDisplay;

public enum CustomerDisplayReceiptState
{
	Active,
	PaymentFinishing,
	Completed,
}
