/*
 * Reads and writes two view settings as get/set pairs: the POS input mode and the preset view.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    /// <summary>
    /// Service to save/get View settings
    /// </summary>
    public interface IViewSettingsService
    {
        Task<PosInputMode> GetInputMode();

        Task SetInputMode(PosInputMode InputModel);

        Task<PresetViewDto> GetPresetView();

        Task SetPresetView(PresetViewDto PresetView);
    }
}
