/*
 * Input modes: Keyboard, Touch or Mouse; Keyboard is 0, the default.
 */
namespace miteRen.Common.Enumerations
{
    public enum PosInputMode
    {
        Keyboard,
        Touch,
        Mouse
    }
}
