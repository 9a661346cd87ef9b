/*
 * Four button styles: Primary, Secondary, Tertiary and Red; Primary is 0.
 */
namespace miteRen.Common.Enumerations
{
    public enum ButtonType
    {
        Primary,
        Secondary,
        Tertiary,
        Red
    }
}
