using miteRen.Common.Localization.Shared.DTO;

namespace miteRen.Common.Localization.Shared.Interfaces
{
    /// <summary>
    /// Lists only the cultures placed in CultureRepository.Languages.
    /// </summary>
    public interface ICultureRepository
    {
        /// <summary>
        /// Gets list of all configured cultures
        /// </summary>
        /// <returns>List of culture names with their native display names</returns>
        List<CultureDto> GetCultureList();

        /// <summary>
        /// Gets list of names of all configured cultures
        /// </summary>
        /// <returns>List of culture names</returns>
        List<string> GetCultureISOList();


    }
}
