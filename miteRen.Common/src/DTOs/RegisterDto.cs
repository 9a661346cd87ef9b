/*
 * Describes a register with its ledger account, numbering range, company link and six stations,
 * each with an editable flag, code and balance. The CompanyDto constructor prepares a new
 * register: the starting balance and all station balances become zero, StartingDate becomes
 * today's date, and BackendCompanyId is copied from the company's CompanyId.
 */
namespace miteRen.Common.DTOs
{
    public class RegisterDto
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string LedgerAccount { get; set; } = string.Empty;
        public decimal? StartingBalance { get; set; }
        /// <summary>
        /// All six stations start editable under either constructor.
        /// </summary>
        public bool Station1Editable { get; set; } = true;
        public bool Station2Editable { get; set; } = true;
        public bool Station3Editable { get; set; } = true;
        public bool Station4Editable { get; set; } = true;
        public bool Station5Editable { get; set; } = true;
        public bool Station6Editable { get; set; } = true;

        public bool SplitByLegalPerson { get; set; }
        public DateTime? StartingDate { get; set; }

        public int FromNumber { get; set; }
        public int ToNumber { get; set; }

        /// <summary>
        /// Backing fields let each station code setter turn null into an empty string, so the codes
        /// never read as null.
        /// </summary>
        private string station1Code = string.Empty;
        private string station2Code = string.Empty;
        private string station3Code = string.Empty;
        private string station4Code = string.Empty;
        private string station5Code = string.Empty;
        private string station6Code = string.Empty;
        public string Station1Code { get => station1Code; set => station1Code = value ?? string.Empty; }
        public string Station2Code { get => station2Code; set => station2Code = value ?? string.Empty; }
        public string Station3Code { get => station3Code; set => station3Code = value ?? string.Empty; }
        public string Station4Code { get => station4Code; set => station4Code = value ?? string.Empty; }
        public string Station5Code { get => station5Code; set => station5Code = value ?? string.Empty; }
        public string Station6Code { get => station6Code; set => station6Code = value ?? string.Empty; }

        public decimal? Station1Balance { get; set; }
        public decimal? Station2Balance { get; set; }
        public decimal? Station3Balance { get; set; }
        public decimal? Station4Balance { get; set; }
        public decimal? Station5Balance { get; set; }
        public decimal? Station6Balance { get; set; }

        public CompanyDto? Company { get; set; }
        public string BackendCompanyId { get; set; } = string.Empty;

        /// <summary>
        /// Leaves the balances, StartingDate and Company null and BackendCompanyId empty.
        /// </summary>
        public RegisterDto()
        {
        }

        /// <summary>
        /// company must not be null, because its CompanyId is read; after construction Company and
        /// BackendCompanyId are independent properties.
        /// </summary>
        public RegisterDto(CompanyDto company)
        {
            this.StartingBalance = 0M;
            this.Station1Balance = 0M;
            this.Station2Balance = 0M;
            this.Station3Balance = 0M;
            this.Station4Balance = 0M;
            this.Station5Balance = 0M;
            this.Station6Balance = 0M;
            this.StartingDate = DateTime.Today;
            this.Company = company;
            this.BackendCompanyId = company.CompanyId;
        }
    }
}
