/*
 * Transfer object pairing a culture name with its display name.
 */
namespace miteRen.Common.Localization.Shared.DTO
{
    public class CultureDto
    {
        public string Name { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;

    }
}
