/*
 * Pairs a preset view mode with simple and extended grid-state presets, whose constructors receive
 * the default widths "66%" and "50%".
 */
using miteRen.Common.Enumerations;

namespace miteRen.Presentation.Client.Model.PresetView
{
    [Serializable]
    public class StatePresetViewModel
    {
        public PresetViewMode PresetViewMode { get; set; }

        public PresetViewStateModel SimpleSettings { get; set; } = new PresetViewStateModel(DefaultWidth: "66%");

        public PresetViewStateModel ExtendedSettings { get; set; } = new PresetViewStateModel(DefaultWidth: "50%");
    }
}
