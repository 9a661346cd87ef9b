/*
 * Contract that holds the current POS input mode, which can be set directly or loaded from
 * settings asynchronously.
 */
using System.Threading.Tasks;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Services
{
	public interface IPosInputModeService
	{
		PosInputMode InputMode { get; set; }
		Task LoadInputModeFromSettings();
	}
}
