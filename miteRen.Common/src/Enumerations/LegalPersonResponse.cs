/*
 * Outcomes of finding a legal person: local, backend, VPI, not found or manual.
 */
namespace miteRen.Common.Enumerations
{
    public enum LegalPersonResponse
    {
        LocalDB,
        BackendDB,
        VPI,
        NotFound,
        Manual
    }
}
