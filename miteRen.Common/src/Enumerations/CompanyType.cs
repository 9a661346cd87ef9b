/*
 * Distinguishes a production company from a test one; Production is 0.
 */
namespace miteRen.Common.Enumerations
{
    public enum CompanyType
    {
        Production,
        Test
    }
}
