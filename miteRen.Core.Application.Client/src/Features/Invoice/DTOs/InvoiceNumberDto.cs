/*
 * Data holder for invoice numbering: a year, premise and device identifiers that are empty by
 * default, and the current and next numbers.
 */
namespace miteRen.Core.Application.Client.Features.Invoice.DTOs
{
	public class InvoiceNumberDto
	{
		public int Year { get; set; }

		//Skladište
		public string BusinessPremiseID { get; set; } = string.Empty;

		//Uređaj
		public string ElectronicDeviceID { get; set; }  = string.Empty;
		public int CurrentInvoiceNumber { get; set; }
		public int NextInvoiceNumber { get; set; }
    }
}
