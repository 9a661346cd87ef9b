/*
 * Booked, unbooked and total balance of one register; each amount starts at zero, not null.
 */
namespace miteRen.Common.DTOs
{
    public class RegisterBalanceDto
    {
        public string RegisterId { get; set; } = string.Empty;
        public string RegisterName { get; set; } = string.Empty;
        public decimal? BookedBalance { get; set; } = 0.0M;
        public decimal? UnBookedBalance { get; set; } = 0.0M;
        public decimal? Balance { get; set; } = 0.0M;
    }
}
