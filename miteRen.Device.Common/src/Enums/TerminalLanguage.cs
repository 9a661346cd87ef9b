/*
 * Languages numbered 0 to 16 without gaps. Default is zero, so an unset value reads as Default
 * rather than any named language.
 */
namespace miteRen.Device.Common.Enums
{
    public enum TerminalLanguage
    {
        Default = 0,
        Macedonian = 1,
        Serbian = 2,
        English = 3,
        Romanian = 4,
        Montenegrin = 5,
        BosniaHerzegovina = 6,
        Croatian = 7,
        Slovene = 8,
        Albanian = 9,
        Bulgarian = 10,
        French = 11,
        Slovak = 12,
        German = 13,
        Italian = 14,
        Spanish = 15,
        Malagasy = 16
    }
}
