/*
 * Holds one cashier's login data (password, PIN, RFID and their clear variants), role and active
 * flags, display names and company link, and derives a short uppercase acronym from the nickname
 * or name. The parameterless constructor gives each instance a fresh identifier from GuidHelper,
 * and the name constructor does not.
 */
using miteRen.Common.Utils;

namespace miteRen.Common.DTOs.Cashier
{
    public class CashierDto
    {
        public CashierDto()
        {
            Id = GuidHelper.GetUUID();
            Active = true;
        }

        /// <summary>
        /// Id keeps its initializer value here; only the parameterless constructor assigns one.
        /// </summary>
        public CashierDto(string name)
        {
            Name = name;
            Active = true;
        }

        public string Id { get; set; } = string.Empty;
        public string? Password { get; set; }
        public string? Pin { get; set; }
        public string? ClearPin { get; set; }
        public string? Rfid { get; set; }
        public string? ClearRfid { get; set; }
        public bool Supervisor { get; set; }
        public bool Active { get; set; }
        public string CashierId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Nickname { get; set; } = string.Empty;
        public bool HasSIVatNumber { get; set; } = true;
        public string VatNumber { get; set; } = string.Empty;

        public string BackendCompanyId { get; set; } = string.Empty;

        public bool Valid { get; set; }

        public string Acronym
        {
            get
            {
                // Nickname wins whenever it has non-blank text, Name applies only otherwise, and
                // when both are blank the acronym is empty.
                var source = !string.IsNullOrWhiteSpace(Nickname) ? Nickname : Name;
                if (string.IsNullOrWhiteSpace(source))
                    return string.Empty;

                // Build acronym from first character of each word
                var words = source.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Splits on spaces only, so 'ana maria' gives 'AM', while a name joined by a tab
                // counts as one word.
                return string.Concat(words.Select(s => s[0])).ToUpperInvariant();
            }
        }

        public CompanyDto Company { get; set; }
    }
}
