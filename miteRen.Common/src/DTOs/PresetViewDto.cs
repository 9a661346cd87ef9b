/*
 * A named preset stored as one string under an id.
 */
namespace miteRen.Common.DTOs
{
    public class PresetViewDto
    {
        public string Id { get; set; } = string.Empty;
        public string Name {  get; set; } = string.Empty;
        public string Preset { get; set; } = string.Empty;
    }
}
