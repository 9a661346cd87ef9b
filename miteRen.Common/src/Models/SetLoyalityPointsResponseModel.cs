/*
 * Adds a success flag and an error message that starts empty to the LoyalityPointsDto fields.
 */
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Common.Models
{
    public class SetLoyalityPointsResponseModel : LoyalityPointsDto
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
    }
}
