namespace miteRen.Common.DTOs.Document.Invoice
{
    /// <summary>
    /// Loyalty points for one customer over a billing period.
    /// </summary>
    public class LoyalityPointsDto
    {
        /// <summary>
        /// Stanje na računu na početku periode obračuna
        /// </summary>
        public decimal StartingBalance { get; set; }

        /// <summary>
        /// Novo stanje na računu
        /// </summary>
        public decimal NewBalance { get; set; }

        /// <summary>
        /// Stanje na računu na kraju periode obračuna
        /// </summary>
        public decimal EndingBalance => StartingBalance + NewBalance;

        /// <summary>
        /// Identifikacija kupaca tj broj (barkod, kartice) preko kojeg je kupac identificiran.
        /// </summary>
        public string CustomerId { get; set; } = string.Empty;
    }
}
