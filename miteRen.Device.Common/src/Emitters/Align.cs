/*
 * Alignment values in two forms: 0-2 and the ASCII digits '0'-'2'.
 */
namespace miteRen.Device.Common.Emitters
{
    public enum Align
    {
        Left = 0,
        Center = 1,
        Right = 2,
        LeftAlt = '0',  // 48
        CenterAlt = '1', // 49
        RightAlt = '2'   // 50
    }
}
