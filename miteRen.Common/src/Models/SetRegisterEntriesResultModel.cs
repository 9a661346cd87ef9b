/*
 * Carries a success flag, an error message that starts empty, and register entries.
 */
using miteRen.Common.DTOs;

namespace miteRen.Common.Models
{
    public class SetRegisterEntriesResultModel
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
        public List<RegisterEntryDto> Entries { get; set; } = [];
    }
}
