/*
 * Pairs a legal person type's id with its name; both default to empty.
 */
namespace miteRen.Common.DTOs
{
    public class LegalPersonTypeDto
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }
}
