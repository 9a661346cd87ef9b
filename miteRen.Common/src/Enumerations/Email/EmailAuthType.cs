/*
 * Names the mail authentication mechanisms that can be selected, with Auto as the zero value.
 */
namespace miteRen.Common.Enumerations.Email;

public enum EmailAuthType
{
    Auto = 0,
    Plain = 1,
    Login = 2,
    NTLM = 3,
    ScramSHA256 = 4,
    ScramSHA1 = 5,
    DigestMD5 = 6,
    CramMD5 = 7,
    XOAuth2 = 8,
}
