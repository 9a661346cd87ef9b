/*
 * Checks a password by exact, case-sensitive string equality against one fixed value.
 */
namespace miteRen.Presentation.Client.Services;

public static class SupportPassword
{
    public static bool IsValid(string password) => password == "SUPPORT_PASSWORD_PLACEHOLDER";
}
