/*
 * View presets: Simple, which is 0 and the default, or Extended.
 */
namespace miteRen.Common.Enumerations
{
    public enum PresetViewMode
    {
        Simple,
        Extended
    }
}
