/*
 * Legal person selection kinds: Normal, New, Updated and NewManual, values 0 to 3.
 */
namespace miteRen.Common.Enumerations
{
    public enum LegalPersonSelectionType
    {
        Normal = 0,
        New = 1,
        Updated = 2,
        NewManual = 3
    }
}
