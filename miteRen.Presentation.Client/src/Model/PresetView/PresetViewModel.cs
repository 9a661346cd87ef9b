/*
 * Holds a preset view mode with separate simple and extended settings. The simple settings pass
 * "66%" as their default width and the extended settings pass "50%".
 */
using miteRen.Common.Enumerations;

namespace miteRen.Presentation.Client.Model.PresetView
{
    [Serializable]
    public class PresetViewModel
    {
        public PresetViewMode PresetViewMode { get; set; }

        public PresetViewSettingsModel SimpleSettings { get; set; } = new PresetViewSettingsModel(DefaultWidth: "66%");

        public PresetViewSettingsModel ExtendedSettings { get; set; } = new PresetViewSettingsModel(DefaultWidth: "50%");
    }
}
