/*
 * Holds a loyalty card's number, customer id, legal person and amounts; LegalPerson starts as a
 * new empty LegalPersonDto, while the expiration date and every amount stay null until set.
 */
using System;

namespace miteRen.Common.DTOs
{
    public class LoyalityCardDto
    {
        public string CardNumber { get; set; } = string.Empty;
        public string CustomerId { get; set; } = string.Empty;
        public LegalPersonDto LegalPerson { get; set; } = new LegalPersonDto();
        public DateTime? ExpirationDate { get; set; } = null;
        public decimal? BalanceAmount { get; set; } = null;
        public int? PointsAmount { get; set; } = null;
        public decimal? AcquiredBenefitAmount { get; set; } = null;
        public decimal? UsedAmount { get; set; } = null;
        public decimal? AvailableAmount { get; set; } = null;
    }
}
