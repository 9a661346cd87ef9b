/*
 * Lists report languages numbered from 1, so a default zero value matches no member.
 */
namespace miteRen.Common.Enumerations.Report;

public enum Language
{
    Slovenian = 1,
    Croatian = 2,
    English = 3,
}
