/*
 * Names mail provider setups; Default and Outlook365 are aliases that share the values of Manual
 * and Office365, so they compare equal to them.
 */
namespace miteRen.Common.Enumerations.Email;

public enum EmailProvider
{
    Manual = 0,
    Gmail = 1,
    Office365 = 2,
    Default = Manual,
    Outlook365 = Office365,
}
