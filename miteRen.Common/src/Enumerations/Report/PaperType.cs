/*
 * Lists paper formats for reports numbered from 1, so a default zero value names no format.
 */
namespace miteRen.Common.Enumerations.Report;

public enum PaperType
{
    ROLLPAPER = 1,
    A4 = 2,
    DotMatrix = 3,
    A4Landscape = 4,
}
