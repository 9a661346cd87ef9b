/*
 * Declares an internal class with no members, state or behavior.
 */
namespace miteRen.Infrastructure.Client.Services
{
    internal class PosGlobalActionContainer
    {
    }
}
