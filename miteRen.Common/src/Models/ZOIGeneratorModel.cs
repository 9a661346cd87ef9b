/*
 * Holds invoice values for ZOI generation: issue time, number, premise and device IDs, amount and
 * VAT number. All of them are set in the constructor and have private setters, so they cannot be
 * changed from outside afterwards.
 */
namespace miteRen.Common.Models
{
    public class ZOIGeneratorModel
    {
        public ZOIGeneratorModel(DateTime issueDateTime, int invoiceNumber, string businessPremiseId, string electronicDeviceId, decimal invoiceAmount, string vatNumber)
        {
            this.IssueDateTime = issueDateTime;
            this.InvoiceNumber = invoiceNumber;
            this.BusinessPremiseId = businessPremiseId;
            this.ElectronicDeviceId = electronicDeviceId;
            this.InvoiceAmount = invoiceAmount;
            this.VATNumber = vatNumber;
        }

        public DateTime IssueDateTime { get; private set; }

        public int InvoiceNumber { get; private set; }

        public string BusinessPremiseId { get; private set; }

        public string ElectronicDeviceId { get; private set; }

        public decimal InvoiceAmount { get; private set; }

        public string VATNumber { get; private set; }
    }
}
